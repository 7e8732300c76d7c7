/*
 * Defines ButtonConfigure, which bundles one slot's label, price, icon and button, and the
 * three-slot vending menu over vendingMachine.vr.items. OpenShop hides the pause button, disables
 * the virtual controller, grounds the player and sets blockUpdate. It also marks bought items as
 * sold. CloseShop undoes the button, controller and blockUpdate steps. Selecting a slot shows its
 * details and sets canBuy only when the item is unbought and cash covers its cost. BuyItem acts
 * only on canBuy: it runs the item's purchase callback, marks the slot sold and closes the shop.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using UnityEngine.Events;

/// <summary>
/// Serializable so that the buyButtons list can be filled in the Unity Inspector.
/// </summary>
[System.Serializable]
public class ButtonConfigure
{
    public tk2dTextMesh itemLabel;
    public tk2dTextMesh itemPrice;
    public SpriteRenderer displayBox;
    public ButtonAdapter buttonAdapter;

}

public class Mobile_VendingMachineUI : MonoBehaviour 
{   
    public SpriteAtlas mainAtlas;
    public tk2dTextMesh playerCash;
    public List<ButtonConfigure> buyButtons;

    int currentIndexVRI;
    public VendRequestItem CurrentVRI
    {
        // Reads and writes vendingMachine's own list, so bought flags persist on the machine
        // between openings.
        get {return vendingMachine.vr.items[currentIndexVRI];}
        set {vendingMachine.vr.items[currentIndexVRI] = value;}
    }

    public VendingMachine vendingMachine;

    public float cash 
    {
        get 
        {  
            return StateDispatcher.playerUpgradeProvider.attributeProvider.Cash;
        }
    }

    /// <summary>
    /// Set true only by UpdateNameAndDesc. It is cleared on open, on each selection and after a
    /// purchase.
    /// </summary>
    bool canBuy;
    float timer;

    VirtualController virtualController;

    void Awake()
    {
        // Found in Awake because OpenShop uses it and may be called before Start.
        virtualController = FindObjectOfType<VirtualController>();
    }

    public TitleScreenKeyActions  titleScreenKeyActions;

    public tk2dTextMesh itemName;
    public tk2dTextMesh itemDescription;
    public tk2dTextMesh itemPrice;

    void Start()
    {
        canBuy = false;

        titleScreenKeyActions = TitleScreenKeyActions.CreateWithDefaultBindings();
    }

    void Update()
    {
        if (titleScreenKeyActions.Right.WasPressed) 
        {
            // Right at slot 2 and Left at slot 0 do nothing.
            switch(currentIndexVRI)
            {
            case (0):
                SecondItemSelected ();
                break;
            case (1):
                ThirdItemSelected ();
                break;
            case (2):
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
            }
        }

        if (titleScreenKeyActions.Accept.WasPressed) 
        {
            if (canBuy) 
            {
                BuyItem ();
            }

        }

        if (titleScreenKeyActions.Back.WasPressed) 
        {
            CloseShop ();
        }
    }

    public void CloseShop()
    {
        gameObject.SetActive(false);
        // Lets the game loop update again after OpenShop blocked it.
        StateDispatcher.gameLoop.blockUpdate = false;
        StateDispatcher.audioManager.PlayOneShot("ExitVendingMachine");
		virtualController.ToggleControls (true);

        UIAdapter uiadapter = FindObjectOfType<UIAdapter>();
        uiadapter.borderlessPauseButton.gameObject.SetActive(true);

    }

    public void OpenShop()
    {
        UIAdapter uiadapter = FindObjectOfType<UIAdapter>();
        uiadapter.borderlessPauseButton.gameObject.SetActive(false);

        canBuy = false;

        virtualController.ToggleControls (false);


        playerCash.text = "$ " + StateDispatcher.playerUpgradeProvider.attributeProvider.Cash.ToString("000000");

        // Needs at least as many buyButtons as there are items.
        for(int ii = 0; ii < vendingMachine.vr.items.Count; ii++)
        {
            if(vendingMachine.vr.items[ii].bought == false)
            {
                buyButtons[ii].displayBox.sprite = mainAtlas.GetSprite(vendingMachine.vr.items[ii].displayBoxName);
            }
            else
            {
                // Also resets the info panel to the placeholder text.
                SetButtonToSold(buyButtons[ii]);
            }
        }

        // Removed first, so opening the shop again does not add them twice.
        buyButtons[0].buttonAdapter.onUp.RemoveListener(FirstItemSelected);
        buyButtons[1].buttonAdapter.onUp.RemoveListener(SecondItemSelected);
        buyButtons[2].buttonAdapter.onUp.RemoveListener(ThirdItemSelected);
        buyButtons[0].buttonAdapter.onUp.AddListener(FirstItemSelected);
        buyButtons[1].buttonAdapter.onUp.AddListener(SecondItemSelected);
        buyButtons[2].buttonAdapter.onUp.AddListener(ThirdItemSelected);

        StateDispatcher.gameLoop.playerController.ToGroundState();
        // The player is grounded before the loop is blocked, so the player is not frozen mid-air
        // behind the menu.
        StateDispatcher.gameLoop.blockUpdate = true;
        virtualController.UseNormalUpdate();

        StateDispatcher.audioManager.PlayOneShot("VendingMachine");

        timer = 0;

        // Selecting slot 0 here sets canBuy for the first item.
        FirstItemSelected();
    }

    public void SetButtonToSold(ButtonConfigure buttonConfigure)
    {
        itemName.text = "No Item Selected";
        itemDescription.text = "Buy Something";
        itemPrice.text = "-";
        itemPrice.color = Color.white;

        buttonConfigure.displayBox.enabled = false;
        buttonConfigure.buttonAdapter.GetComponent<BoxCollider2D>().enabled = false;

        // Leaves the button in its pressed look and removes its listeners, so a sold slot cannot
        // be selected by touch.
        buttonConfigure.buttonAdapter.OnButtonDown();
        buttonConfigure.buttonAdapter.onUp.RemoveAllListeners();
    }

    public void FirstItemSelected()
    {
        currentIndexVRI = 0;
        UpdateNameAndDesc(CurrentVRI);

        buyButtons[0].buttonAdapter.UnHighlight();
        buyButtons[1].buttonAdapter.HighLight();
        buyButtons[2].buttonAdapter.HighLight();
    }
    public void SecondItemSelected()
    {
        currentIndexVRI = 1;
        UpdateNameAndDesc(CurrentVRI);

        buyButtons[0].buttonAdapter.HighLight();
        buyButtons[1].buttonAdapter.UnHighlight();
        buyButtons[2].buttonAdapter.HighLight();
    }

    public void ThirdItemSelected()
    {
        currentIndexVRI = 2;
        UpdateNameAndDesc(CurrentVRI);

        buyButtons[0].buttonAdapter.HighLight();
        buyButtons[1].buttonAdapter.HighLight();
        buyButtons[2].buttonAdapter.UnHighlight();
    }

    public void UpdateNameAndDesc(VendRequestItem vri)
    {
        // Cleared first, so a bought or unaffordable item can never be bought by Accept.
        canBuy = false;
        if (vri.bought == false) 
        {
            itemName.text = vri.name;
            itemDescription.text = vri.description;

            itemPrice.text = "$"+ vri.cost.ToString("000000");
            // Compares against CurrentVRI, which in every shown caller is vri. With a cost of 500,
            // cash of 600 shows green and allows buying; cash of 400 shows red.
            if (cash >= CurrentVRI.cost) 
            {
                itemPrice.color = Color.green;
                canBuy = true;
            } 
            else 
            {
                itemPrice.color = Color.red;
            }

        }
        else
        {
            // Placeholder for a bought item. The price colour is left as it was.
            itemName.text = "No Item Selected";
            itemDescription.text = "Buy Something";
            itemPrice.text = "-";
        }

    }

    public void BuyItem()
    {
        if (canBuy) 
        {
            StateDispatcher.audioManager.PlayOneShot ("BUy");
            CurrentVRI.purchaseCallback(CurrentVRI);
            CurrentVRI.BuyThis();

            // Cash is read again after the callback, so the label shows the balance after
            // purchase.
            playerCash.text = "$" + StateDispatcher.playerUpgradeProvider.attributeProvider.Cash.ToString("000000");

            SetButtonToSold(buyButtons[currentIndexVRI]);

            canBuy = false;

            // Each purchase closes the shop, so only one item is bought per opening.
            CloseShop ();
        }

    }
}
