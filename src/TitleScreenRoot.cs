/*
 * Owns the title menus, the selector sprite and the key actions the menus read. Awake preloads the
 * dispatcher, shows only the first menu with the selector on its first option, creates the
 * InControl manager from Resources and builds bindings. ChangeState then maps each option's string
 * to an action, and OpenMenu swaps which panel is visible.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

using InControl;

public class TitleScreenRoot : MonoBehaviour
{
    public List<TitleScreenMenu> menus;
    public AudioClip titleScreenMusic;
    public SpriteRenderer selector;
    public TitleScreenKeyActions titleScreenKeyActions;

    public Texture2D happyCursor;

    InControlManager inControlManager;

    void Awake()
    {
        StateDispatcher.Preload();
        for(int a = 0; a < menus.Count; a++)
        {
            menus[a].gameObject.SetActive(false);
        }
        menus[0].gameObject.SetActive(true);
        menus[0].HighlightCurrent();
        AutoUpdateSelector(0);

        // The manager comes from the Resources prefab at UI/InControlUI/InControl; fixed-update
        // mode is turned off here and again in Start.
        inControlManager = InControlManager.Instantiate(Resources.Load<InControlManager>("UI/InControlUI/InControl"));
        inControlManager.useFixedUpdate = false;
        
        titleScreenKeyActions = TitleScreenKeyActions.CreateWithDefaultBindings();
    }

    // Start is called before the first frame update
    void Start()
    {
        inControlManager.useFixedUpdate = false;
        StateDispatcher.audioManager.ClearMusicState();
        StateDispatcher.audioManager.ForcePlaySong(titleScreenMusic);
    }

    private void Update()
    {
        // Pressing M mutes audio at any point on this screen.
        if(Input.GetKeyDown(KeyCode.M))
        {
            StateDispatcher.audioManager.Mute();
        }
    }

    public void ChangeState(string newState)
    {
        switch (newState)
        {
            case "openMainMenu":
                // Menu index 1 must exist, so menus needs at least two entries.
                OpenMenu(1);
                break;
            // "startGame" and "easy" do the same thing, and strings with no case are ignored.
            case "startGame":
                StartGame();
                break;
            case "easy":
                StartGame();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                break;

        }
    }

    void StartGame()
    {
        // The default cursor is restored first so the hover cursor does not carry into the intro
        // scene.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        SceneManager.LoadScene("IntroScene");
    }

    void OpenMenu(int number)
    {
        CloseAllMenus();
        menus[number].gameObject.SetActive(true);
        menus[number].HighlightCurrent();
        AutoUpdateSelector(number);
    }

    void CloseAllMenus()
    {
        for(int a = 0; a < menus.Count; a++)
        {
            menus[a].gameObject.SetActive(false);
            menus[a].ClearColor();
        }
    }

    public void UpdateSelector(Vector3 newPos)
    {
        selector.transform.position = newPos;
    }

    public void AutoUpdateSelector(int menuIndex = 0)
    {
        // Places the selector on the menu's first option, not on its current one.
        selector.transform.position = menus[menuIndex].menuOptions[0].transform.position;
    }

    public void GoToTwitter()
    {
        OpenTab("https://social.example/studio");
    }

    public void GoToBuyPage()
    {
        OpenTab("https://store.example/ultra-zultra");
    }

    public void OpenTab(string url)
    {
        Application.OpenURL(url);
    }

    public void OnHoverSimple(tk2dUIHoverItem hoverItem)
    {
        if (!hoverItem.IsOver)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
        else
        {
            // The hotspot (32, 32) is the texture point that acts as the click position.
            Cursor.SetCursor(happyCursor, new Vector2(32, 32), CursorMode.Auto);
        }
    }
}
