using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using InControl;

/// <summary>
/// Pick screen offering four power-ups drawn from the charted list; up and down move the cursor
/// with wraparound, Back takes the highlighted one.
/// </summary>
public class PowerUpUI : MonoBehaviour
{
    public tk2dTextMesh itemDescriptionLabel;
    public GameObject selectSquare;
    public List<tk2dUIItem> items;
    public List<tk2dTextMesh> powersName;
    int currentIndexVRI = 0;
    TitleScreenKeyActions titleScreenKeys;
    /// <summary>
    /// Reads and writes the request at currentIndexVRI, so pwri must be filled by OpenShop before
    /// this is touched.
    /// </summary>
    public PowerUpRequestItem CurrentVRI
    {
        set
        {
            pwri[currentIndexVRI] = value;
        }
        get
        {
            return pwri[currentIndexVRI];
        }
    }
    public float cash
    {
        get
        {
            return 9363636.0f;
        }
    }
    
    List<PowerUpRequestItem> pwri;
    int current = 0;
    InControlManager m;
    
    /// <summary>
    /// OpenShop must run before DisplayCorrectedNames and ResolveIndex, since both read pwri, which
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
        m = GameObject.FindObjectOfType<InControlManager>();
        // Input polling is switched to per-frame while this screen is up; BuyItem turns
        // fixed-update polling back on before leaving.
        m.useFixedUpdate = false;
        timer = 0;
    }
    float timer = 0;

    void Update()
    {
        // Ignores input for the first 0.75 s so a press carried over from the previous scene
        // cannot pick an item.
        if (timer < 0.75f) { timer += Time.deltaTime; return; }
        if (titleScreenKeys.Up.WasPressed)
        {
            
            current--;
            // Wraps to the last slot, e.g. with 4 items pressing up at 0 lands on 3.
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
            BuyItem();
        }


        
    }

    public void DisplayCorrectedNames()
    {
        // Indexes powersName by pwri position, so powersName needs at least as many entries as
        // pwri (four).
        for(int a = 0; a < pwri.Count; a++)
        {
            powersName[a].text = pwri[a].name;
        }
    }

    public void ResolveIndex()
    {
        // Only indices 0 to 3 are handled; any other value leaves the selection and label
        // unchanged.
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
        
        // Expects at least four names back, each a key of powerups; fewer entries or an unknown
        // name throws here.
        string[] chartedPick = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetChartedUpgrades();
        pwri = new List<PowerUpRequestItem>();
        PowerUpRequestItem hyperGem = new PowerUpRequestItem();
        
        
        hyperGem.name = chartedPick[0];
        hyperGem.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[0]].description;
        hyperGem.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;
                    
        pwri.Add(hyperGem);
        PowerUpRequestItem coinMag = new PowerUpRequestItem();
        
        
        coinMag.name = chartedPick[1];
        coinMag.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[1]].description;
        coinMag.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;
            


        pwri.Add(coinMag);
        PowerUpRequestItem prismaticSteel = new PowerUpRequestItem();
        
        
        prismaticSteel.name = chartedPick[2];
        prismaticSteel.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[2]].description;
        prismaticSteel.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;


        pwri.Add(prismaticSteel);
        PowerUpRequestItem redlineWithItems = new PowerUpRequestItem();

        
        redlineWithItems.name = chartedPick[3];
        redlineWithItems.description = StateDispatcher.playerUpgradeProvider.powerUpsProvider.powerups[chartedPick[3]].description;
        redlineWithItems.purchaseCallback = StateDispatcher.playerUpgradeProvider.powerUpsProvider.GetPowerUp;
            

        pwri.Add(redlineWithItems);
        
        
        // Slots are re-enabled only for as many requests as were built, so items needs at least
        // pwri.Count entries.
        for (int a = 0; a < pwri.Count; a++)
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

    public void DisplayVRI(PowerUpRequestItem pwri)
    {
        // A bought item shows the thank-you text and leaves the select square where it was.
        if (!pwri.bought)
        {
            itemDescriptionLabel.text = pwri.description;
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
        // The callback runs before BuyThis, so it sees the item while it is still unbought.
        CurrentVRI.purchaseCallback(CurrentVRI);
        CurrentVRI.BuyThis();
        DisplayVRI(CurrentVRI);
        // Two gems are taken on every pick regardless of which item was chosen.
        StateDispatcher.playerUpgradeProvider.attributeProvider.Gems -= 2;
        m.useFixedUpdate = true;
        // ClearArea is the last step, after input polling is restored, and moves the game on from
        // this screen.
        StateDispatcher.gameModeProvider.ClearArea();
    }
}
