/*
 * Keeps the in-game HUD in step with player stats and the held item. Awake registers this instance
 * with the dispatcher, and Start installs UpdateUI as the stat callback and UpdateItems as the
 * item-change callback, then hides boss life, sets up pause powers, shows the pause button and
 * draws the current item. UpdateUI redraws only the part named by its key; OnDestroy removes both
 * hooks so the providers stop calling into a destroyed HUD.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAdapter : MonoBehaviour
{
    public GameObject lifeSprite;
    public GameObject[] jumpChargesObjects;
    public GameObject gemCountSprite;
    

    public List<LifeChunkUiHelper> lifeChunksInOrder;
    public tk2dSprite itemIcon;
    public SpriteRenderer bossLife;

    public Mobile_PauseUI mobilePause;
    public GameObject borderlessPauseButton;

    public VirtualController virtualController;
    public void Awake()
    {
        // Registration happens in Awake, ahead of Start, so other objects' Start methods can
        // already reach this adapter.
        StateDispatcher.uiAdapter = this;
    }

    // Start is called before the first frame update
    public void Start()
    {
        // The callback is set before LinkCallBack runs.
        StateDispatcher.playerUpgradeProvider.attributeProvider.onSetPlayerStat = UpdateUI;
        StateDispatcher.playerUpgradeProvider.attributeProvider.LinkCallBack();
        StateDispatcher.usableItemProvider.onItemChanges = UpdateItems;
        bossLife.gameObject.SetActive(false);
        this.mobilePause.SetUpPowers();
        ShowPauseButton();
        // No virtual controller may be present, so each later use of it is checked for null.
        virtualController = FindObjectOfType<VirtualController>();

        
        if (StateDispatcher.usableItemProvider.HasItem())
        {
            UsableItemProvider.Categories currentCategory =  StateDispatcher.usableItemProvider.ActiveCategory();
            this.itemIcon.gameObject.SetActive(true);
            string displayBoxName =  StateDispatcher.usableItemProvider.GetActiveDisplayBoxName();
            this.itemIcon.SetSprite(displayBoxName);
            if (virtualController != null)
            {
                // Passive items hide the item button; every other category shows it.
                if (currentCategory != UsableItemProvider.Categories.PASSIVE)
                {
                    virtualController.ToggleItemButton(true);
                }
                else
                {
                    virtualController.ToggleItemButton(false);
                }
            }
        }
        else
        {
            if (virtualController != null)
            {
                virtualController.ToggleItemButton(false);
            }
            this.itemIcon.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Both hooks are cleared here so the providers hold no callback into this destroyed
        // component.
        StateDispatcher.usableItemProvider.onItemChanges = null;
        StateDispatcher.playerUpgradeProvider.attributeProvider.ClearListeners();
    }

    void Update()
    {
        
    }

    public void ShowPauseButton()
    {
        mobilePause.borderlessPauseButton.gameObject.SetActive(true);
    }

    public void HidePauseButton()
    {
        mobilePause.borderlessPauseButton.gameObject.SetActive(false);
    }

    public void SoftSetup()
    {
        // Unlike Start, this adds UpdateUI through the dispatcher and hides the pause button.
        StateDispatcher.AddOnPlayerStatListener(UpdateUI);
        HidePauseButton();
    }

    public void UpdateAll()
    {
        UpdateUI("hp");
        UpdateUI("jumpCharges");
        UpdateUI("activeGems");
        UpdateUI("cash");
        UpdateUI("lives");
        UpdateItems();
    }

    void UpdateItems()
    {
        // Same logic as the item block in Start, run again whenever the item provider reports a
        // change.
        if (StateDispatcher.usableItemProvider.HasItem())
        {
            UsableItemProvider.Categories currentCategory = StateDispatcher.usableItemProvider.ActiveCategory();
            this.itemIcon.gameObject.SetActive(true);
            string displayBoxName = StateDispatcher.usableItemProvider.GetActiveDisplayBoxName();
            this.itemIcon.SetSprite(displayBoxName);
            if (virtualController != null)
            {
                if (currentCategory != UsableItemProvider.Categories.PASSIVE)
                {
                    virtualController.ToggleItemButton(true);
                }
                else
                {
                    virtualController.ToggleItemButton(false);
                }
            }
        }
        else
        {
            if (virtualController != null)
            {
                virtualController.ToggleItemButton(false);
            }
            this.itemIcon.gameObject.SetActive(false);
        }
    }

    void UpdateUI( string key)
    {
        if ( string.Equals(key, "hp") )
        {
            //UI update things
            float maxLife = 1.0f;  
            float life = 1.0f;
            life = StateDispatcher.playerUpgradeProvider.attributeProvider.hp;
            maxLife = StateDispatcher.playerUpgradeProvider.attributeProvider.GetMaxValue("hp");

            for(int a = 0; a < lifeChunksInOrder.Count; a++)
            {
                
                // Chunks use 1-based positions: with maxLife 5 and life 3, chunks 1 to 3 are
                // gained, 4 and 5 lost, and any further chunks hidden; life 2.5 shows chunk 3 as
                // lost.
                int index = a + 1;
                // Every chunk is hidden first, so chunks beyond the current maximum stay off when
                // max hp drops.
                this.lifeChunksInOrder[a].gameObject.SetActive(false);
                if (index <= maxLife)
                {
                    this.lifeChunksInOrder[a].gameObject.SetActive(true);
                    if (index <= life)
                    {
                        //Gain single life icon
                        lifeChunksInOrder[a].GainThisLife();
                    }
                    else
                    {
                        //Lose single life icon
                        lifeChunksInOrder[a].LoseThisLife();
                    }
                }
                
            }
        }
        else if ( string.Equals(key,"jumpCharges") )
        {
            float jumpCharges = StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue("jumpCharges");
            for (int a = 0; a < jumpChargesObjects.Length; a++)
            {
                this.jumpChargesObjects[a].gameObject.SetActive(false);
            }
            // The charge count is truncated, so 2.9 shows two icons; jumpChargesObjects needs at
            // least as many entries as the largest count.
            for (int a = 0; a < (int)jumpCharges; a++)
            {
                this.jumpChargesObjects[a].gameObject.SetActive(true);
            }
        }
        else if ( string.Equals(key, "activeGems"))
        {
            float activeGems = StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue("activeGems");
            // The fill is the share of the next level's requirement, clamped to 0 to 1: 3 of 10
            // gives a y-scale of 0.3, and 12 of 10 gives 1.
            float gemFill = Mathf.Clamp(activeGems / StateDispatcher.playerUpgradeProvider.attributeProvider.ExpForNextLevel(), 0, 1);
            
            this.gemCountSprite.transform.localScale = new Vector3(1, gemFill, 1);
            

        }



    }
}
