/*
 * Drives the scene flow from a stage layout asset loaded from Resources. currentStage indexes its
 * stageLayout array, and nextScene mirrors the entry at that index. ClearArea reads the active
 * scene's name and picks the next scene by substring, cycling stage, HallAnnouncer, a hall, an
 * optional power-up scene and an area announcer, while also advancing stages, adding bonuses and
 * recording scores. The other methods jump straight to fixed scenes such as game over, title or
 * life loss. Every load goes through the one SceneLoader component built in the constructor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameModeProvider {
    public string currentScene;
    public string midScene;
    public string nextScene;
    public SceneLoader sceneLoader;
    public StageLayout stagesLayoutData;
    public int currentStage;

    public GameModeProvider() {
        GameObject sceneLoaderObj = new GameObject( "SceneLoader" );
        stagesLayoutData = Resources.Load<StageLayout>( "AreasData/StageLayouts/HyperMode" );
        sceneLoader      = sceneLoaderObj.AddComponent<SceneLoader>();
        
        // Passing the component to DontDestroyOnLoad keeps its GameObject alive across the scene
        // loads this class starts, so sceneLoader stays valid between calls.
        Object.DontDestroyOnLoad( sceneLoader );

        currentStage = 0;
        nextScene = GetCurrentStage();
    }

    public void ClearArea() {
        Resources.UnloadUnusedAssets();
        string nextArea = "FullAreaGenerator"; 

        // Clear(true) kills and resets every DOTween tween before the scene changes.
        DOTween.Clear( true );
        currentScene = SceneManager.GetActiveScene().name;
        nextScene = GetCurrentStage();

        // This is skipped when gameLoop is null; otherwise consumables are reset on every
        // transition made through here.
        if( StateDispatcher.gameLoop != null ) {
            StateDispatcher.gameLoop.ResetConsumables();
        }       

        // The branches test substrings in order and the first match wins. HallAnnouncer must be
        // tested before the plain Hall check, which would also match MidHall. Because Contains is
        // used, Mobile_ names such as Mobile_AreaAnnouncer match as well.
        if( currentScene.Contains( "HallAnnouncer" ) ) {
            StateDispatcher.audioManager.PlayMidHall();
            //WHERE FINISH GAME GOES
            if( currentStage == stagesLayoutData.stageLayout.Length - 1  ) { // -1 for lenght
                HighScoreManager manager = Object.FindObjectOfType<HighScoreManager>();
                manager.GetFinalScore( true );
                nextArea = "OutroScene";
                currentStage = 0;
                nextScene = GetCurrentStage();
                Debug.Log( "Finish game" );
            }
            else {
                Debug.Log( stagesLayoutData.stageLayout[ currentStage ] );
                StateDispatcher.resultsProvider.AddStageBonus( stagesLayoutData.stageLayout[ currentStage ] );
                MoveToNextStage();
                nextArea = "MidHall";
            }
        }
        else if( currentScene.Contains( "AreaAnnouncer" ) ) {
            StateDispatcher.audioManager.PauseMusic();

            // A Boss or FinalArea entry is the scene name and is loaded directly, while any other
            // entry is built by the FullAreaGenerator scene. The chosen name is also passed to
            // UpdateMusic.
            if( stagesLayoutData.stageLayout[ currentStage ].Contains( "Boss" ) ) {
                nextArea = stagesLayoutData.stageLayout[ currentStage ];
            }
            else if( stagesLayoutData.stageLayout[ currentStage ].Contains( "FinalArea" ) ) {
                nextArea = stagesLayoutData.stageLayout[ currentStage ];
            }
            else {
                nextArea = "FullAreaGenerator"; 
            }

            StateDispatcher.audioManager.UpdateMusic( nextArea );
        }
        else if( currentScene.Contains( "PowerUpScene" ) ) {
            StateDispatcher.audioManager.PauseMusic();
            nextArea = "Mobile_AreaAnnouncer";
        }
        else if( currentScene.Contains( "Hall" ) ) {
            // Two or more gems route the player to the power-up scene.
            if( StateDispatcher.playerUpgradeProvider.attributeProvider.Gems >= 2f ) {
                StateDispatcher.audioManager.PauseMusic();
                nextArea = "Mobile_PowerUpScene";
            }
            else {
                StateDispatcher.audioManager.PauseMusic();
                nextArea = "Mobile_AreaAnnouncer";
            }
        }
        else if( currentScene.Contains( "Tutorial" ) ) {
            // The tutorial sets nextScene directly instead of reading the layout, then goes
            // through the area announcer.
            nextScene = "NegaJailAreaOne";
            nextArea = "Mobile_AreaAnnouncer";
        }
        else {
            //Get High Score
            HighScoreManager manager = Object.FindObjectOfType<HighScoreManager>();
            // Any scene not matched above counts as a cleared stage. The high score manager
            // records it, the achievement hook, if present, receives the current layout entry, and
            // the flow moves to HallAnnouncer.
            manager.StagedCleared();

            //Find game Center Achievement
            GameCenterHook gkManager = Object.FindObjectOfType<GameCenterHook>();
            if( gkManager != null ) {
                gkManager.ClearedLevel( stagesLayoutData.stageLayout[ currentStage ] );
                Debug.Log( stagesLayoutData.stageLayout[ currentStage ] ); 
            }

            StateDispatcher.audioManager.PauseMusic();
            nextArea =  "HallAnnouncer";
        }

        sceneLoader.LoadScene( nextArea );
    }

    public string GetCurrentStage() {
        return stagesLayoutData.stageLayout[ currentStage ];
    }

    public void RestartNormalMode() {
        string nextArea =  "FullAreaGenerator";  
        currentStage = 0;
        sceneLoader.LoadScene( nextArea );
    }

    /// <summary>
    /// The stage index is reset, so the next run starts from the first layout entry.
    /// </summary>
    public void ToGameOver() {
        currentStage = 0; 
        string nextArea = "Mobile_GameOverScene";
        sceneLoader.LoadScene( nextArea );
    }

    public void ToUpgradeShop() {
        string nextArea = "UpgradeShop";
        sceneLoader.LoadScene( nextArea );
    }

    /// <summary>
    /// This advances the index and keeps nextScene in step with it. ClearArea calls it after adding
    /// the bonus for the stage just finished.
    /// </summary>
    public void MoveToNextStage() {
        currentStage++;
        nextScene = stagesLayoutData.stageLayout[ currentStage ];
    }

    public void PlayerDeathRestart() {
        //High Score
        HighScoreManager manager = Object.FindObjectOfType<HighScoreManager>();
        manager.IncreaseDeathCount();

        // nextScene is refreshed from the current entry, but currentStage is neither advanced nor
        // reset.
        nextScene = GetCurrentStage();
        string lifeLossScene = "LifeLossScene";

        DOTween.Clear( true );

        sceneLoader.LoadScene( lifeLossScene );

        StateDispatcher.audioManager.UpdateMusic( lifeLossScene );
    }

    //from mid hall back to AreaAnnouncer
    public void ReturnToPlay() {
        StateDispatcher.audioManager.PauseMusic();

        string nextArea =  "Mobile_AreaAnnouncer";

        sceneLoader.LoadScene( nextArea );
    }

    //from score to title scene
    public void ReturnToTitleScreen() {
        string nextArea =  "Mobile_TitleScreen";

        sceneLoader.LoadScene( nextArea );
    }
}
