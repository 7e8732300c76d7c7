/*
 * Drives the mobile pause menu and its main, powers and settings screens. Screens are hidden by
 * moving them to a local y of -5000 rather than by deactivating them. currentScreen records which
 * screen is up, so Update knows which keys apply. Open fills in cash, the item and the first
 * power, then shows the main screen. Close hides everything and turns the virtual controller back
 * on. OpenWindow and CloseWindow both only forward to gameLoop.PromptPause and do not call Open or
 * Close themselves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using System.Collections.Generic;

public class Mobile_PauseUI : MonoBehaviour
{
    public GameObject mainScreen;
    public GameObject powerScreen;
    public GameObject background;
    public SpriteAtlas mainAtlas;
    string currentScreen;

    public tk2dTextMesh cashDisplay;

    public tk2dTextMesh itemName;
    public tk2dTextMesh itemDescription;
    public SpriteRenderer itemDisplayBox;

    public tk2dTextMesh powerName;
    public tk2dTextMesh powerDescription;
    public SpriteRenderer powerDisplayBox;

    public List<string> powerKeys;
    /// <summary>
    /// Position in powerKeys. SetUpPowers resets it to 0, and Next/PreviousPower clamp it back into
    /// range.
    /// </summary>
    public int powerViewIndex;

    public SettingsScreen settingsScreen;

    public GameObject borderlessPauseButton;
    public GameObject screenBlocker;

    public TitleScreenKeyActions titleScreenKeyActions;

    VirtualController virtualController;

    void Awake()
    {
        // Set in Awake so that StateDispatcher holds this instance before any Start runs.
        StateDispatcher.mobilePauseUI = this;
    }

    void Start()
    {
        // Must be found before Close, which is called next and uses it.
        virtualController = FindObjectOfType<VirtualController>();

        Close();

        titleScreenKeyActions = TitleScreenKeyActions.CreateWithDefaultBindings();
    }

    public void HideAll()
    {
        background.transform.localPosition = new Vector3 (0, -5000, 0);
        mainScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        powerScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        settingsScreen.transform.localPosition = new Vector3 (0, -5000, 20);
    }

    void Update()
    {
        // Keys are read only while the game loop reports a pause.
        if (StateDispatcher.gameLoop.gamePaused) 
        {
            if (currentScreen.Equals ("main")) 
            {
                if (titleScreenKeyActions.Accept.WasPressed) 
                {
                    ToPowersScreen ();
                }
            } 
            else if(currentScreen.Equals("power"))
            {
                if (titleScreenKeyActions.Right.WasPressed) 
                {
                    NextPower ();
                } else if (titleScreenKeyActions.Left.WasPressed) 
                {
                    PreviousPower ();
                }

                if (titleScreenKeyActions.Back.WasPressed) 
                {
                    ToMainScreen ();
                }
            }

            // Pause closes from any screen, including settings, which has no keys of its own here.
            if (titleScreenKeyActions.Pause.WasPressed) 
            {
                CloseWindow ();
            }

        }
    }

    public void SetUpPowers()
    {
        // Re-reads the list on every Open, shows the first power, or a "No Powers" placeholder
        // with the box hidden when the list is empty.
        powerKeys = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowersListMain();

        powerViewIndex = 0;

        if (powerKeys.Count > 0)
        {
            string key = powerKeys[powerViewIndex];
            PlayerUpgradeContainer puc = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[key];

            powerName.text = puc.name;
            powerDescription.text = puc.description;
            powerDisplayBox.enabled = true;
            powerDisplayBox.sprite = mainAtlas.GetSprite(puc.displayBoxName);
        }
        else
        {
            powerName.text = "No Powers";
            powerDescription.text = " ";
            powerDisplayBox.enabled = false;
        }

    }

    public void NextPower()
    {
        // The index moves first, and the display changes only if the new index is valid. With 3
        // keys at index 2, it becomes 3, the display is left alone and the clamp brings it back to
        // 2.
        powerViewIndex++;
        if (powerKeys.Count > 0)
        {
            if (powerViewIndex < powerKeys.Count)
            {
                string key = powerKeys[powerViewIndex];
                PlayerUpgradeContainer puc = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[key];

                powerName.text = puc.name;
                powerDescription.text = puc.description;
                powerDisplayBox.enabled = true;
                powerDisplayBox.sprite = mainAtlas.GetSprite(puc.displayBoxName);


            }

        }
        powerViewIndex = Mathf.Clamp(powerViewIndex, 0, powerKeys.Count -1);
    }

    public void PreviousPower()
    {
        // At index 0 this gives -1, so the display is skipped and the clamp returns the index to
        // 0.
        powerViewIndex--;

        if (powerKeys.Count > 0)
        {
            if (powerViewIndex >= 0)
            {
                string key = powerKeys[powerViewIndex];
                PlayerUpgradeContainer puc = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[key];

                powerName.text = puc.name;
                powerDescription.text = puc.description;
                powerDisplayBox.enabled = true;
                powerDisplayBox.sprite = mainAtlas.GetSprite(puc.displayBoxName);

            }
        }
        powerViewIndex = Mathf.Clamp(powerViewIndex, 0, powerKeys.Count -1);
    }

    public void CloseWindow()
    {
        if(StateDispatcher.gameLoop != null)
            StateDispatcher.gameLoop.PromptPause();
    }

    public void Close()
    {
        HideAll();
        screenBlocker.gameObject.SetActive (false);
        virtualController.ToggleControls(true);
    }

    public void OpenWindow()
    {
        if(StateDispatcher.gameLoop != null)
            StateDispatcher.gameLoop.PromptPause();
    }

    public void Open()
    {
        // Cash is padded to six digits, so 1234 shows "$001234".
        cashDisplay.text = "$" + StateDispatcher.playerUpgradeProvider.attributeProvider.Cash.ToString("000000");
        screenBlocker.gameObject.SetActive (true);
        // The blocker is shown and on-screen controls are disabled while the menu is open. Close
        // reverses both.
        virtualController.ToggleControls(false);
        // Item and power panels are filled before the main screen is moved into view.
        ViewItem();
        SetUpPowers();
        ToMainScreen();
    }

    public void ToMainScreen()
    {
        background.transform.localPosition = new Vector3 (0, 0, 0);
        mainScreen.transform.localPosition = new Vector3 (0,0, 20);
        powerScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        settingsScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        currentScreen = "main";
    }

    public void ToPowersScreen()
    {
        background.transform.localPosition = new Vector3 (0, 0, 0);
        mainScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        powerScreen.transform.localPosition = new Vector3 (0, 0, 20);
        settingsScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        currentScreen = "power";
    }

    public void ToSettingsScreen()
    {
        background.transform.localPosition = new Vector3 (0, 0, 0);
        mainScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        powerScreen.transform.localPosition = new Vector3 (0, -5000, 20);
        settingsScreen.transform.localPosition = new Vector3 (0, 0, 20);
        // Unlike the other screens, settings is also told to open so that it can set itself up.
        settingsScreen.OpenSettings ();
        currentScreen = "settings";
    }

    public void ViewItem()
    {
        if (StateDispatcher.usableItemProvider.HasItem())
        {
            // The active item key is used both as the shown name and as the key into usableItems
            // for the description.
            string activeItem = StateDispatcher.usableItemProvider.ActiveItem();
            string description = StateDispatcher.usableItemProvider.usableItems[activeItem].description;
            string displayBoxName = StateDispatcher.usableItemProvider.GetActiveDisplayBoxName ();

            itemName.text = activeItem;
            itemDescription.text = description;
            itemDisplayBox.enabled = true;
            itemDisplayBox.sprite = mainAtlas.GetSprite(displayBoxName);
        }
        else
        {
            itemName.text = "No Item";
            itemDescription.text = " ";
            itemDisplayBox.enabled = false;
        }
    }
}
