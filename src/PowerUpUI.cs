/*
 * Runs a four-slot power-up picker. Start builds one request per charted upgrade, labels the slots
 * and selects the first; after a 0.75 second input delay, Update moves the cursor with Up and
 * Down, and Back buys the selected request. current is the menu cursor, while currentIndexVRI is
 * the index CurrentVRI reads, set only by the four slot-selection methods that ResolveIndex
 * dispatches to. Buying runs the request's callback, marks it bought, takes two gems, restores
 * InControl's fixed-update mode and clears the area.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using InControl;

public class PowerUpUI : MonoBehaviour
{
    public tk2dTextMesh itemDescriptionLabel;
    public GameObject selectSquare;
    public List<tk2dUIItem> items;
    public List<tk2dTextMesh> powersName;
    int currentIndexVRI = 0;
    TitleScreenKeyActions titleScreenKeys;
    /// <summary>
    /// Reads and writes the request at currentIndexVRI, so requests must be filled by OpenShop before
    /// this is touched.
    /// </summary>
    public PowerUpRequestItem CurrentVRI
    {
        set
        {
            requests[currentIndexVRI] = value;
        }
        get
        {
            return requests[currentIndexVRI];
        }
    }
    public float cash
    {
        get
        {
            return 9363636.0f;
        }
    }
    
    List<PowerUpRequestItem> requests;
    int current = 0;
    InControlManager inControlManager;
    
    /// <summary>
    /// OpenShop must run before DisplayCorrectedNames and ResolveIndex, since both read requests, which
    /// OpenShop builds.
    /// </summary>
    void Start()
    {
        StateDispatcher.Init();
        OpenShop();
        titleScreenKeys = TitleScreenKeyActions.CreateWithDefaultBindings();
        current = 0;
        DisplayCorrectedNames();
        ResolveIndex();
        inControlManager = GameObject.FindObjectOfType<InControlManager>();
        // Input polling is switched off fixed update here; BuyItem switches it back on before the
        // area is cleared.
        inControlManager.useFixedUpdate = false;
        timer = 0;
    }
    float timer = 0;

    void Update()
    {
        // Time accumulates from the reset in Start, so presses are ignored for roughly the first
        // 0.75 seconds of the screen.
        if (timer < 0.75f) { timer += Time.deltaTime; return; }
        if (titleScreenKeys.Up.WasPressed)
        {
            
            current--;
            // Up and Down wrap around: with four items, Up from 0 goes to 3 and Down from 3 goes
            // back to 0.
            if (current < 0) { current = items.Count - 1; }
            ResolveIndex();
        }
        else if (titleScreenKeys.Down.WasPressed)
        {
            
            current++;
            if (current > items.Count - 1) { current = 0; }
            ResolveIndex();
        }

        if (titleScreenKeys.Back.WasPressed)
        {
            // The Back action, not Accept, confirms the purchase here.
            BuyItem();
        }


        
    }

    public void DisplayCorrectedNames()
    {
        // Indexes powersName by request position, so powersName needs at least as many entries as
        // requests (four).
        for(int a = 0; a < requests.Count; a++)
        {
            powersName[a].text = requests[a].name;
        }
    }

    public void ResolveIndex()
    {
        // Only indexes 0 to 3 select a slot; any other value of current leaves the selection and
        // label unchanged.
        switch (current)
        {
            case 0:
                FirstItemSelected();
                break;
            case 1:
                SecondItemSelected();
                break;
            case 2:
                ThirdItemSelected();
                break;
            case 3:
                FourItemSelected();
                break;
        }
    }

    public void CloseShop()
    {
        this.gameObject.SetActive(false);
    }

    public void OpenShop()
    {
        
        NoItemSelected();
        for (int a = 0; a < items.Count; a++)
        {
            items[a].gameObject.SetActive(false);
        }
        
        // chartedPick needs at least four names, each a key of the powerups dictionary, or the
        // lookups below throw.
        string[] chartedPick = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetChartedUpgrades();
        requests = new List<PowerUpRequestItem>();
        PowerUpRequestItem firstRequest = new PowerUpRequestItem();
        
        
        firstRequest.name = chartedPick[0];
        firstRequest.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[0]].description;
        // All four requests get the same GetPowerUp callback, which BuyItem invokes with the
        // chosen request as its argument.
        firstRequest.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;
                    
        requests.Add(firstRequest);
        PowerUpRequestItem secondRequest = new PowerUpRequestItem();
        
        
        secondRequest.name = chartedPick[1];
        secondRequest.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[1]].description;
        secondRequest.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;
            


        requests.Add(secondRequest);
        PowerUpRequestItem thirdRequest = new PowerUpRequestItem();
        
        
        thirdRequest.name = chartedPick[2];
        thirdRequest.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[2]].description;
        thirdRequest.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;


        requests.Add(thirdRequest);
        PowerUpRequestItem fourthRequest = new PowerUpRequestItem();

        
        fourthRequest.name = chartedPick[3];
        fourthRequest.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[3]].description;
        fourthRequest.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;
            

        requests.Add(fourthRequest);
        
        
        // Slots are re-enabled only for as many requests as were built, so items needs at least
        // requests.Count entries.
        for (int a = 0; a < requests.Count; a++)
        {
            items[a].gameObject.SetActive(true);
        }
    }

    public void NoItemSelected()
    {
        itemDescriptionLabel.text = "tap an item to view";
    }

    public void FirstItemSelected()
    {
        currentIndexVRI = 0;
        DisplayVRI(CurrentVRI);
    }

    public void SecondItemSelected()
    {
        currentIndexVRI = 1;
        DisplayVRI(CurrentVRI);
    }

    public void ThirdItemSelected()
    {
        currentIndexVRI = 2;
        DisplayVRI(CurrentVRI);
    }

    public void FourItemSelected()
    {
        currentIndexVRI = 3;
        DisplayVRI(CurrentVRI);
    }

    public void DisplayVRI(PowerUpRequestItem request)
    {
        // The selection square follows only unbought requests; a bought one leaves the square
        // where it was and shows a thank-you line instead.
        if (!request.bought)
        {
            itemDescriptionLabel.text = request.description;
            selectSquare.transform.position = items[currentIndexVRI].transform.position;
        }
        else
        {
            itemDescriptionLabel.text = "THANK YOU";
        }
    }

    public void BuyItem()
    {
        Debug.Log("buy item");
        // The callback runs with the request before BuyThis marks it, and DisplayVRI is called
        // afterwards so the label reflects the new state.
        CurrentVRI.purchaseCallback(CurrentVRI);
        CurrentVRI.BuyThis();
        DisplayVRI(CurrentVRI);
        // The cost is a fixed two gems, taken after the purchase callback.
        StateDispatcher.playerUpgradeProvider.attributeProvider.Gems -= 2;
        inControlManager.useFixedUpdate = true;
        // Clearing the area is the last step, after input is back on fixed update.
        StateDispatcher.gameModeProvider.ClearArea();
    }
}
