/*
 * Shows a story screen that reveals a continue prompt once delay seconds have passed and, on Pause
 * or a click, routes by endType: "Game" starts a new game and "GameOver" loads the game-over
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StoryRootComponent : MonoBehaviour
{

    public TitleScreenKeyActions titleScreenActionKeys;

    public tk2dTextMesh continueButton;
    public float delay;
    public string endType;
    float timer = 0;
    bool skipped = false;
    
    // Start is called before the first frame update
    void Start()
    {
        skipped = false;
        timer = 0;
        continueButton.gameObject.SetActive(false);
        titleScreenActionKeys = TitleScreenKeyActions.CreateWithDefaultBindings();
        StateDispatcher.audioManager.ClearMusicState();
        if(endType == "GameOver")
        {
            StateDispatcher.audioManager.ForcePlaySong(AudioManager.SAYBYELULLYBY);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // In GameOver mode Update returns at once, so the timer never runs and the prompt stays
        // hidden.
        if(endType == "GameOver") { return; }
        if(timer > delay && !skipped)
        {
            continueButton.gameObject.SetActive(true);
            if(titleScreenActionKeys.Pause.WasPressed || Input.GetMouseButtonDown(0))
            {
                ReRoute();
            }
        }
        else
        {
            timer += Time.deltaTime;
        }
        
    }
    
    public void ReRoute()
    {
        if(endType == "Game")
        {
            StartGame();
        }
        else if(endType == "GameOver")
        {
            SceneManager.LoadScene("Mobile_GameOverScene");
        }

        // Once skipped is set, Update falls back to counting time and the prompt is not handled
        // again, so one press routes only once.
        skipped = true;
    }

    public void RestartGame()
    {
        
        SceneManager.LoadScene("Mobile_GameOverScene");
    }

    void StartGame()
    {
        StateDispatcher.StartNewGame();
    }
}
