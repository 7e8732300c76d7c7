/*
 * Runs a four-slot power-up choice screen. Start initialises StateDispatcher and builds four
 * requests from the first four charted upgrades. It then puts their icons on the buy buttons and
 * selects the first slot. Left/right keys or button presses move the selection, kept in
 * currentIndexVRI and reached through CurrentVRI; the selected button is the one left
 * unhighlighted. Accept or Pause on the main screen buys the selection, shows a "You Got" panel,
 * calls CollectPowerUp on the HighScoreManager and, after 0.8 seconds, clears the area through
 * StateDispatcher.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.Events;

public class Mobile_PowerUpUI : MonoBehaviour 
{   
    public SpriteAtlas mainAtlas;
    public List<ButtonConfigure> buyButtons;

    public GameObject MainScreen;

    public GameObject GotItemScreen;
    public tk2dTextMesh gotItemText;
    public SpriteRenderer gotItemDisplay;

    /// <summary>
    /// Slot 0 to 3, set only by the four select methods.
    /// </summary>
    int currentIndexVRI;
    /// <summary>
    /// Reads and writes requests at currentIndexVRI, so it is only valid after OpenShop has filled
    /// requests.
    /// </summary>
    public PowerUpRequestItem CurrentVRI
    {
        get {return requests[currentIndexVRI];}
        set {requests[currentIndexVRI] = value;}
    }

    /// <summary>
    /// Filled by OpenShop with exactly four items, in the order of chartedUpgrades.
    /// </summary>
    List<PowerUpRequestItem> requests;

    int current;
    float timer;

    public float cash 
    {
        get 
        { 
            return 9363636;
        }
    }

    public TitleScreenKeyActions titleScreenKeyActions;

    public tk2dTextMesh powerName;
    public tk2dTextMesh powerDescription;

    void Start()
    {
        titleScreenKeyActions = TitleScreenKeyActions.CreateWithDefaultBindings();

        // OpenShop reads StateDispatcher's providers, so Init must run first.
        StateDispatcher.Init();

        // Order matters: OpenShop builds requests, and both DisplayCorrectedNames and
        // FirstItemSelected index into it.
        OpenShop();
        current = 0;

        DisplayCorrectedNames();

        timer = 0;

        FirstItemSelected();

        MainScreen.gameObject.SetActive(true);
        GotItemScreen.gameObject.SetActive(false);

    }

    void Update()
    {
        if (titleScreenKeyActions.Right.WasPressed) 
        {
            // Right moves one slot right, and slot 3 stays put. Left below mirrors this, with slot
            // 0 staying put.
            switch(currentIndexVRI)
            {
            case (0):
                SecondItemSelected ();
                break;
            case (1):
                ThirdItemSelected ();
                break;
            case (2):
                FourItemSelected ();
                break;
            case (3):
                break;

            }
        } 
        else if (titleScreenKeyActions.Left.WasPressed) 
        {
            switch(currentIndexVRI)
            {
            case (0):
                break;
            case (1):
                FirstItemSelected ();
                break;
            case (2):
                SecondItemSelected ();
                break;
            case (3):
                ThirdItemSelected ();
                break;

            }
        }

        // Accept and Pause both buy. The check stops a second buy once BuyItem has swapped
        // MainScreen for GotItemScreen.
        if (titleScreenKeyActions.Accept.WasPressed || titleScreenKeyActions.Pause.WasPressed) 
        {
            if (MainScreen.gameObject.activeInHierarchy) 
            {
                //only when still in main screen it can be pressed
                BuyItem ();
            }
        }
    }

    public void DisplayCorrectedNames()
    {
        // Needs at least requests.Count buttons. The listener lines below also assume four buttons.
        for(int ii = 0; ii < requests.Count; ii++)
        {
            buyButtons[ii].displayBox.sprite = mainAtlas.GetSprite(requests[ii].displayBoxName);
        }

        // Listeners are added without removal; Start runs once per component, so each is added
        // once.
        buyButtons[0].buttonAdapter.onUp.AddListener(FirstItemSelected);
        buyButtons[1].buttonAdapter.onUp.AddListener(SecondItemSelected);
        buyButtons[2].buttonAdapter.onUp.AddListener(ThirdItemSelected);
        buyButtons[3].buttonAdapter.onUp.AddListener(FourItemSelected);

    }

    public void CloseShop()
    {
        gameObject.SetActive(false);
    }

    public void OpenShop()
    {   
        // Needs at least four entries, each a key in powerups.
        string[] chartedUpgrades = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetChartedUpgrades();

        requests = new List<PowerUpRequestItem>();

        PowerUpRequestItem request  = new PowerUpRequestItem();

        request.name = chartedUpgrades[0];
        request.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[0]].description;
        request.displayBoxName = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[0]].displayBoxName;
        // All four requests share GetPowerUp as their callback. BuyItem passes it the request
        // itself.
        request.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;

        requests.Add(request);

        request  = new PowerUpRequestItem();
        request.name = chartedUpgrades[1];
        request.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[1]].description;
        request.displayBoxName = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[1]].displayBoxName;
        request.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;

        requests.Add(request);

        request  = new PowerUpRequestItem();
        request.name = chartedUpgrades[2];
        request.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[2]].description;
        request.displayBoxName = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[2]].displayBoxName;
        request.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;

        requests.Add(request);

        request  = new PowerUpRequestItem();
        request.name = chartedUpgrades[3];
        request.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[3]].description;
        request.displayBoxName = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedUpgrades[3]].displayBoxName;
        request.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;

        requests.Add(request);

    }

    public void FirstItemSelected()
    {
        currentIndexVRI = 0;
        // CurrentVRI reads requests[0] only after the index is set.
        UpadateNameAndDesc(CurrentVRI);

        buyButtons[0].buttonAdapter.UnHighlight();
        buyButtons[1].buttonAdapter.HighLight();
        buyButtons[2].buttonAdapter.HighLight();
        buyButtons[3].buttonAdapter.HighLight();
    }
    public void SecondItemSelected()
    {
        currentIndexVRI = 1;
        UpadateNameAndDesc(CurrentVRI);

        buyButtons[0].buttonAdapter.HighLight();
        buyButtons[1].buttonAdapter.UnHighlight();
        buyButtons[2].buttonAdapter.HighLight();
        buyButtons[3].buttonAdapter.HighLight();
    }

    public void ThirdItemSelected()
    {
        currentIndexVRI = 2;
        UpadateNameAndDesc(CurrentVRI);

        buyButtons[0].buttonAdapter.HighLight();
        buyButtons[1].buttonAdapter.HighLight();
        buyButtons[2].buttonAdapter.UnHighlight();
        buyButtons[3].buttonAdapter.HighLight();
    }

    public void FourItemSelected()
    {
        currentIndexVRI = 3;
        UpadateNameAndDesc(CurrentVRI);

        buyButtons[0].buttonAdapter.HighLight();
        buyButtons[1].buttonAdapter.HighLight();
        buyButtons[2].buttonAdapter.HighLight();
        buyButtons[3].buttonAdapter.UnHighlight();
    }

    /// <summary>
    /// Shows the item passed in, not necessarily the one at currentIndexVRI.
    /// </summary>
    public void UpadateNameAndDesc(PowerUpRequestItem request)
    {
        powerName.text = request.name;
        powerDescription.text = request.description;
    }

    public void BuyItem()
    {
        Debug.Log ("buy item");
        // The callback is given the current request before BuyThis is called on it.
        CurrentVRI.purchaseCallback(CurrentVRI);
        CurrentVRI.BuyThis();
        // Each purchase takes two gems from the attribute provider after the callback.
        StateDispatcher.playerUpgradeProvider.attributeProvider.Gems = StateDispatcher.playerUpgradeProvider.attributeProvider.Gems - 2;

        MainScreen.gameObject.SetActive(false);
        GotItemScreen.gameObject.SetActive(true);

        gotItemText.text = "You Got " + CurrentVRI.name;
        gotItemDisplay.sprite = mainAtlas.GetSprite(CurrentVRI.displayBoxName);

        HighScoreManager highScoreManager = FindObjectOfType<HighScoreManager>();
        highScoreManager.CollectPowerUp();

        // The coroutine keeps the "You Got" panel up for 0.8 seconds before ClearArea.
        StartCoroutine(Redirect());
    }

    IEnumerator Redirect()
    {
        yield return new WaitForSeconds(0.8f);
        StateDispatcher.gameModeProvider.ClearArea();
    }
}
