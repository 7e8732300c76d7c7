/*
 * Drives the mobile title screen by moving one camera between fixed positions. Awake caps the
 * frame rate, places the camera on the title view and loads the data-loader scene additively when
 * no SettingsAdapter exists yet. Start clears any leftover results renderer, restarts the title
 * music, builds menu bindings and shows the best stored score. The first press or click slides the
 * camera to the main screen, and a later Accept or Pause loads the intro scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;


public class MobileTitleScreenRoot : MonoBehaviour
{
    public AudioClip titleScreenMusic;
    public tk2dCamera placeCamera;
    public Vector3 titleScreen;
    public TitleScreenKeyActions titleScreenActions;
    public tk2dTextMesh highscoreHolder;

    bool atTitle = true;

    private void Awake()
    {   
        Application.targetFrameRate = 60;
        atTitle = true;
        placeCamera.transform.position = titleScreen;
        // An existing SettingsAdapter is taken as proof the loader scene already ran, so it is not
        // loaded a second time; additive mode keeps this title scene loaded.
        SettingsAdapter existingSettings = FindObjectOfType<SettingsAdapter>();
        if(existingSettings == null)
        {
            //load adio, and stuff
            SceneManager.LoadScene("Mobile_DataLoader", LoadSceneMode.Additive);
        }
    }
    void Start()
    {
        StateDispatcher.Preload();
        // A leftover results renderer is looked for both through the dispatcher's reference and as
        // an object tagged ResultRenderer; each one found is destroyed and the reference cleared.
        if (StateDispatcher.resultsRenderer != null)
        {
            Destroy(StateDispatcher.resultsRenderer.gameObject);
            StateDispatcher.resultsRenderer = null;
        }
        GameObject otherRemnants = GameObject.FindGameObjectWithTag("ResultRenderer");
        if(otherRemnants != null)
        {
            Destroy(otherRemnants);
            StateDispatcher.resultsRenderer = null;
            
        }
        StateDispatcher.audioManager.ClearMusicState();
        StateDispatcher.audioManager.ForcePlaySong(titleScreenMusic);
        titleScreenActions = TitleScreenKeyActions.CreateWithDefaultBindings();
        float score = 0;
        highscoreHolder.text = "High Score\n" + score.ToString("0000000");
        if (PlayerPrefs.HasKey("highscore") && PlayerPrefs.HasKey("hyperhighscore"))
        {
            float highScore = PlayerPrefs.GetFloat("highscore");
            float hyperScore = PlayerPrefs.GetFloat("hyperhighscore");
            
            // The larger of the two stored scores wins and a tie shows the hyper score; the
            // seven-zero format pads and rounds, so 1234.6 displays as 0001235.
            if(highScore>hyperScore)
            {
                highscoreHolder.text = "High Score\n" + highScore.ToString("0000000");
            }
            else
            {
                highscoreHolder.text = "High Score\n" + hyperScore.ToString("0000000");
            }
        }
        else if (PlayerPrefs.HasKey("highscore"))
        {
            float highScore = PlayerPrefs.GetFloat("highscore"); 
            highscoreHolder.text = "High Score\n" + highScore.ToString("0000000");
        }
        else if (PlayerPrefs.HasKey("hyperhighscore"))
        {
            float hyperScore = PlayerPrefs.GetFloat("hyperhighscore");

            highscoreHolder.text = "High Score\n" + hyperScore.ToString("0000000");
        }
    }

    public void Update()
    {
        if (titleScreenActions.Pause.WasPressed || titleScreenActions.Accept.WasPressed || Input.GetMouseButtonDown(0))
        {
            if (atTitle)
            {
                atTitle = false;
                // The camera eases to (0, 0, -10) over 0.6 seconds, and the early return keeps
                // this same press from also starting the game below.
                placeCamera.transform.DOMove(Vector3.forward * -10, 0.6f).SetEase(Ease.InQuad);
                return;
            }
            
        }
        
        // Past the title, only Accept or Pause starts the game; a mouse click no longer does.
        if(!atTitle && (titleScreenActions.Accept.WasPressed || titleScreenActions.Pause.WasPressed))
        {
            StartGame();
        }
        
    }

    public void ToMainScreen()
    {
        placeCamera.transform.position = new Vector3(0, 0, -10);
    }

    public void SettingsScreen()
    {
        placeCamera.transform.position = new Vector3(0, -281, -10);
    }

    public void GoToBuyPage()
    {
                
        Application.OpenURL("https://social.example/studio");      
    }

    public void GotoMoreGames()
    {
        
        Application.OpenURL("https://apps.example/details?id=com.example.moregames&hl=en");      
    }

    public void StartGame()
    {
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        SceneManager.LoadScene("Mobile_IntroScene");
        placeCamera.transform.position = new Vector3(-2000, -2000);
    }

    public void OpenSettings()
    {
        SettingsAdapter settings = FindObjectOfType<SettingsAdapter>();
    }
}
