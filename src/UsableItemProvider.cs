/*
 * Manages the player's usable items: a catalog of item definitions, three inventory slots with a
 * current-slot index, a weighted pool of items that can drop, and timers for boost effects. Items
 * arrive through DropChartItem or the random pickers, PickUpItem writes one into the current slot,
 * ChangeItem cycles the slot, and UseItem dispatches on category and name, clearing the slot for
 * consumed items. Slot changes are announced through onItemChanges. The constructor also creates a
 * persistent ItemEffectBehavior whose FixedUpdate counts down runtimeEffectItems.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class UsableItemProvider 
{
    public const string SWORD_SWIPE = "swordswipe";
    public const string GIANT_PUNCH = "giantpunch";
    public const string THROW_AXES = "throwaxes";
    public const string JUMP = "jump";
    public const string AIR_DASH = "airdash";
    public const string JETPACK = "jetpack";
    public const string HP_POTION = "hppotion";
    public const string ESCAPE_DOLL = "escapedoll";
    public const string CASH_CHARM = "magnet";
    public const string ONE_STOMP = "onestomp";
    public const string SWORD_STORM = "swordstorm";
    public const string CAPE = "cape";
    public const string FIREBALL = "fireball";
    public const string BOMB_THROW = "bombthrow";
    public const string REFLECT_BADGE = "reflectbadge";
    public const string FAST_MOVE = "fastmove";
    public const string PUNCH_GLIDE = "punchslide";
    public string[] categories = new string[4]{"Boost","Action","Passive","MultiUse"};

    /// <summary>
    /// Catalog keyed by item name and rebuilt by Reset; PickUpItem, ActiveCategory,
    /// GetActiveDisplayBoxName and UseItem all index it, so an unknown or empty name throws
    /// KeyNotFoundException there.
    /// </summary>
    public Dictionary<string,UsableItemDefine> usableItems;
    public Dictionary<string,EffectItemContainer> runtimeEffectItems; //  we assume that each entry has unique value we want to update
    public int currentItem;
    /// <summary>
    /// Slot contents, where an empty itemName marks a free slot.
    /// </summary>
    public List<UseItemStruct> items;
    public List<string> activeItemEffects; 
    public ItemEffectBehavior itemEffectBehavior;

    /// <summary>
    /// SoftReset sets this to null, so subscribers must register again after every SoftReset.
    /// </summary>
    public Action onItemChanges;

    public List<string> actionItems;
    public List<string> passiveItems;
    public List<string> boostItems;

    /// <summary>
    /// Matched by index to GameStatsProvider.negaJailItemDrop: entry i of that array weights
    /// itemsThatDrop[i], so it may have at most twelve entries.
    /// </summary>
    public string[] itemsThatDrop = new string[]{SWORD_SWIPE,GIANT_PUNCH, THROW_AXES, JUMP,  AIR_DASH, JETPACK, ESCAPE_DOLL, CASH_CHARM, ONE_STOMP, CAPE, FAST_MOVE, PUNCH_GLIDE};

    /// <summary>
    /// Pool drawn from without replacement by DropChartItem, holding one string per weighted copy.
    /// </summary>
    public List<string> allotedItemDrops;
    
    public UsableItemProvider()
    {
        // Reset runs first so the catalog and slots exist before the drop pool is built.
        Reset();
        itemEffectBehavior = new GameObject("ItemEffectBehavior").AddComponent<ItemEffectBehavior>();
        // Keeps the behavior alive across scene loads so effect timers keep ticking.
        GameObject.DontDestroyOnLoad(itemEffectBehavior.gameObject);
        allotedItemDrops = new List<string>();
        for (int i = 0; i < GameStatsProvider.negaJailItemDrop.Length; i++)
        {// for each item, multiply it by 50 to expand our values out, then add a dupe into our item drop alloted items.
            // The int counter runs while below weight*50, so the number of copies is that product
            // rounded up: a product of 5 adds 5 copies and 2.5 adds 3.
            for (int d = 0; d < GameStatsProvider.negaJailItemDrop[i]*50f; d++)
            {
                allotedItemDrops.Add(itemsThatDrop[i]);
            }
        }

        activeItemEffects = new List<string>();
    }

	/// <summary>
	/// The shown code compares these members only for equality; their numeric values are not read
	/// here.
	/// </summary>
	public enum Categories
	{
		BOOST = 400,
		ACTION = 240,
		PASSIVE = 1000,
        MULTIUSE = 1400
	}

    /// <summary>
    /// Rebuilds the catalog, slots and category lists and selects slot 0; the drop pool,
    /// activeItemEffects and onItemChanges are left as they were.
    /// </summary>
    public void Reset()
    {
        usableItems = new Dictionary<string, UsableItemDefine>();
        runtimeEffectItems = new Dictionary<string, EffectItemContainer>();

        items = new List<UseItemStruct>();
        // Three slots are created, and ChangeItem's slot limit must not exceed this count.
        for (int i = 0; i < 3; i++)
        {
            items.Add(new UseItemStruct());
        }

        currentItem = 0;

        // No entry passes a duration, so every catalog duration is 0 and PickUpItem copies 0 into
        // the slot.
        usableItems.Add(HP_POTION,              new UsableItemDefine(HP_POTION,     5000,   "ONE Recover 1 of Hp",                              Categories.ACTION, "HpPotion"));
        usableItems.Add(GIANT_PUNCH,            new UsableItemDefine(GIANT_PUNCH,   3000,   "ONE Releases a Giant Punch",                           Categories.ACTION, "GiantPunch"));
        usableItems.Add(SWORD_SWIPE,            new UsableItemDefine(SWORD_SWIPE,   3500,   "ONE Swipe a sword",                                    Categories.ACTION, "SwordSwipe"));
        usableItems.Add(JUMP,                   new UsableItemDefine(JUMP,          1000,   "ONE Extra Air boost while in air",                     Categories.ACTION, "AirBoost"));

        usableItems.Add(ESCAPE_DOLL,            new UsableItemDefine(ESCAPE_DOLL,   8000,   "PASSIVE Nullifies all damage once",                    Categories.PASSIVE, "EscapeDoll"));
        usableItems.Add(CASH_CHARM,             new UsableItemDefine(CASH_CHARM,    4000,   "PASSIVE Cash is attracted to you!",                    Categories.PASSIVE, "CashCharm"));
        usableItems.Add(ONE_STOMP,              new UsableItemDefine(ONE_STOMP,     3500,   "PASSIVE Destroy most enemies in 1 stomp",              Categories.PASSIVE, "StompBoots"));
        usableItems.Add(CAPE,                   new UsableItemDefine(CAPE,          3500,   "PASSIVE Out of Jumps? Hover now with this brand new cape", Categories.PASSIVE, "Cape"));
        usableItems.Add(FAST_MOVE,              new UsableItemDefine(FAST_MOVE,     6000,   "PASSIVE Increases Speed",                              Categories.PASSIVE, "FastMove"));
        usableItems.Add(PUNCH_GLIDE,            new UsableItemDefine(PUNCH_GLIDE,   2000,   "PASSIVE Your falling! With Style!",                    Categories.PASSIVE, "PunchSlide"));

        usableItems.Add(AIR_DASH,               new UsableItemDefine(AIR_DASH,      12000,  "MEGA Dash quickly foward",                             Categories.MULTIUSE,"AirDash"));
        usableItems.Add(JETPACK,                new UsableItemDefine(JETPACK,       10000,  "MEGA Sends player flying straight up",                 Categories.MULTIUSE,"JetPack"));
        usableItems.Add(THROW_AXES,             new UsableItemDefine(THROW_AXES,    15000,  "MEGA Throws 3 axes in the air",                        Categories.MULTIUSE,"InfiniteAxe"));

        // categorize our passive and action items.

        passiveItems = new List<string>();
        actionItems = new List<string>();
        boostItems = new List<string>();

        // MULTIUSE entries join none of these lists, and no catalog entry is BOOST, so boostItems
        // stays empty after Reset.
        foreach (var item in usableItems)
        {
            if(item.Value.category == Categories.BOOST)
            {
                boostItems.Add(item.Key);
            }
            else if(item.Value.category == Categories.ACTION)
            {
                actionItems.Add(item.Key);
            }
            else if(item.Value.category == Categories.PASSIVE)
            {
                passiveItems.Add(item.Key);
            }
        }
    }

    /// <summary>
    /// Keeps the catalog and slot objects but empties each slot name, leaving durations, then
    /// refills the drop pool and drops all listeners.
    /// </summary>
    public void SoftReset()
    {
        currentItem = 0;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].itemName = string.Empty; //clear form last stage
        }

        allotedItemDrops = new List<string>();
        for (int i = 0; i < GameStatsProvider.negaJailItemDrop.Length; i++)
        {// for each item, multiply it by 50 to expand our values out, then add a dupe into our item drop alloted items.
            for (int d = 0; d < GameStatsProvider.negaJailItemDrop[i]*50f; d++)
            {
                allotedItemDrops.Add(itemsThatDrop[i]);
            }
        }
     
        onItemChanges = null;
    }

    public void SetupArea()
    {

    }

    public string DropChartItem(string ruleset)
    {
        // When hp is 2 or less there is a 25% chance of a potion that is not taken from the pool,
        // so the pool keeps its size.
        if((StateDispatcher.playerUpgradeProvider.attributeProvider).hp <= 2)
        {
            if(UnityEngine.Random.Range(0f,1f) < 0.25f)
            {
                return HP_POTION; //lets give a chance to get a small amount of hp back item.
            }
        }

        // Random.Range with ints excludes the upper bound, so every index is valid; an empty pool
        // gives index 0 and the lookup throws ArgumentOutOfRangeException.
        int index = UnityEngine.Random.Range(0,allotedItemDrops.Count);
       
        string item = allotedItemDrops[index];
        // Removing the drawn copy lowers that item's odds for later drops until SoftReset refills
        // the pool.
        allotedItemDrops.RemoveAt(index);
        return item;
    }

    /// <summary>
    /// Draws uniformly over every catalog key, including the potion and the MULTIUSE items, and
    /// ignores the weighted pool: after Reset there are 13 keys, each with a 1 in 13 chance.
    /// </summary>
    public string DropRandomItem()
    {
        List<string> _itemNames = new List<string>();
        foreach (var item in usableItems)
        {
            _itemNames.Add(item.Key);

        }

        return _itemNames[ UnityEngine.Random.Range(0, _itemNames.Count)];
    }

    public string GetRandomActionItem()
    {
        return  actionItems[UnityEngine.Random.Range(0, actionItems.Count)];
    }

    /// <summary>
    /// Picks distinct items by removing each one from a copy of actionItems; amount must not exceed
    /// that list's size, 4 after Reset, or the indexing throws.
    /// </summary>
    public string[] GetMulitpleRandomActionItems(int amount)
    {
        string[] _actions = new string[amount];
        List<string> _aItem = new List<string>(actionItems.ToArray()); //duplicate action items.
                
        for (int i = 0; i < amount; i++)
        {
            int index = UnityEngine.Random.Range(0, _aItem.Count);
            _actions[i] = _aItem[index];
            _aItem.RemoveAt(index);
        }

        return _actions;
    }

    public string GetRandomPassiveItem()
    {
        return  passiveItems[UnityEngine.Random.Range(0,passiveItems.Count)];
    }

    /// <summary>
    /// Same distinct draw over passiveItems, which holds 6 entries after Reset.
    /// </summary>
    public string[] GetMulitpleRandomPassiveItems(int amount)
    {
        string[] _passive = new string[amount];
        List<string> _pItem = new List<string>(passiveItems.ToArray()); //duplicate passive items.
                
        for (int i = 0; i < amount; i++)
        {
            int index = UnityEngine.Random.Range(0, _pItem.Count);
            _passive[i] = _pItem[index];
            _pItem.RemoveAt(index);
        }

        return _passive;
    }

    /// <summary>
    /// Draws distinct items from passive and action items combined, 10 after Reset; the order of
    /// the pool does not change the odds because each index is random.
    /// </summary>
    public string[] GetMulitpleRandomActionPassiveItems(int amount)
    {
        //duplicate action items and passive items.
        string[] _actionPassive = new string[amount];
        List<string> _itemPool = new List<string>(passiveItems.ToArray()); 
        _itemPool.AddRange(actionItems.ToArray());
                
        for (int i = 0; i < amount; i++)
        {
            int index = UnityEngine.Random.Range(0, _itemPool.Count);
            _actionPassive[i] = _itemPool[index];
            _itemPool.RemoveAt(index);
        }

        return _actionPassive;
    }

    /// <summary>
    /// Must be polled every frame, since GetKeyDown is true only on the frame a key goes down.
    /// LeftShift with 1 runs both the first and last branches: ONE_STOMP goes into slot 0, then
    /// JETPACK overwrites it, each firing onItemChanges.
    /// </summary>
    public void DebugItemTester()
    {
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            currentItem = 0;
            PickUpItem(ONE_STOMP);
        }
        if(Input.GetKeyDown(KeyCode.Alpha6))
        {
            PickUpItem(GIANT_PUNCH);
        }
        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            PickUpItem(THROW_AXES);
        }
        if(Input.GetKeyDown(KeyCode.Alpha3))
        {
            PickUpItem(AIR_DASH);
        }

        if(Input.GetKey(KeyCode.LeftShift)&& Input.GetKeyDown(KeyCode.Alpha1))
        {
            PickUpItem(JETPACK);
        }
    }
    /// <summary>
    /// Returns the empty string when the current slot is free.
    /// </summary>
    public string ActiveItem()
    {
        return items[currentItem].itemName;
    }

    /// <summary>
    /// Throws KeyNotFoundException on an empty slot, since the empty name is no catalog key; check
    /// HasItem first.
    /// </summary>
    public Categories ActiveCategory()
    {
        return usableItems[items[currentItem].itemName].category;
    }
    public string GetActiveDisplayBoxName()
    {
        return usableItems[items[currentItem].itemName].displayBoxName;
    }

    /// <summary>
    /// One line per slot, so three slots always give three lines, with blank lines for empty slots.
    /// </summary>
    public string GetItemsString()
    {
        string _itemString = string.Empty;

        for (int i = 0; i < items.Count; i++)
        {
            _itemString += items[i].itemName +"\n";        
        }       

        return _itemString;
    }

    /// <summary>
    /// Overwrites the current slot whatever it held. The name is written before the catalog lookup,
    /// so an unknown item leaves the name set and then throws.
    /// </summary>
    public void PickUpItem(string item)
    {
        items[currentItem].itemName = item;
        items[currentItem].duration = usableItems[item].duration;

        if(onItemChanges != null) onItemChanges();
    }

    public void ChangeItem()
    {
        int _maxSlotsNumber = (int)StateDispatcher.playerUpgradeProvider.attributeProvider.GetMaxValue("itemSlots"); // returns max amount for item slots

        // Mathf.Repeat wraps the next index into 0..max-1: with 2 slots allowed, 0 goes to 1 and 1
        // goes back to 0. The slot limit must be between 1 and items.Count for the index to stay
        // usable.
        currentItem = (int)Mathf.Repeat(currentItem + 1, _maxSlotsNumber); // change this number according the specified max value
        if(onItemChanges != null) onItemChanges();
    }

    public void UseItem()
    {
        // A free slot returns at once, without notifying listeners.
        if(items[currentItem].itemName == string.Empty) return;

        PlayerController _player = StateDispatcher.gameLoop.playerController;


        // Boost items need an entry in runtimeEffectItems under their name, or the lookup throws
        // KeyNotFoundException.
        if(usableItems[items[currentItem].itemName].category == Categories.BOOST)
        {
            runtimeEffectItems[items[currentItem].itemName].active = true; // this gets activated and decremented in the item effect behaviour class
            // Durations stack on timeLeft, but ItemEffectBehavior clamps it to 10 on each physics
            // step.
            float _iduration = items[currentItem].duration;
            // The greed power-up doubles the added time, so a 4-second duration adds 8.
            if(StateDispatcher.playerUpgradeProvider.powerUpsProvider.HasPowerUp("greed"))
            {
                _iduration *= 2f;
            }
            runtimeEffectItems[items[currentItem].itemName].timeLeft += _iduration; // because current there is no visual reference we add the duration every time.
            _player.ToUseItemState("UseItem");
            ItemUsed();
        }
        else
        {
            switch (items[currentItem].itemName)
            {
                case HP_POTION:
                    // At full hp the potion stays in the slot and only the final notification
                    // runs.
                    if(!StateDispatcher.playerUpgradeProvider.attributeProvider.AtMax("hp"))
                    {
                        StateDispatcher.playerUpgradeProvider.attributeProvider.IncreaseRValue("hp",1);
                        ItemUsed();
                        _player.ToUseItemState("UseItem");
                    }
                    break;
                case JUMP:
                    _player.Jump(0.4f);
                    ItemUsed();
                    _player.ToUseItemState("UseItem");
                    break;
                case GIANT_PUNCH:

                    LinearProjectile _giantPunch = StateDispatcher.gameLoop.projectileFactory.GetNewGameObject<LinearProjectile>(GIANT_PUNCH);
                    _giantPunch.Launch(_player.spiritPunchLaunchSpot.position,new Vector2(_player.facing,0));
                    _player.ToUseItemState("UseItem");
                    ItemUsed();
                    break;
                case SWORD_SWIPE:
                    SwordSwing _swing = Resources.Load<SwordSwing>("Projectiles/Player/SwordSwipe");
                    GameObject.Instantiate<SwordSwing>(_swing,_player.spiritPunchLaunchSpot.position,Quaternion.identity);
                    _player.ToUseItemState("UseItem");
                    ItemUsed();
                    break;
                // AIR_DASH, JETPACK and THROW_AXES do not call ItemUsed here, so the slot still
                // holds the item afterwards.
                case AIR_DASH:
                    _player.ToAirDashState();
                    StateDispatcher.gameLoop.DoShortPause(0.3f);
                    break;
                case JETPACK:
                    _player.ToJetPackState();
                    
                    break;
                case THROW_AXES:
                    LinearProjectile _axe = StateDispatcher.gameLoop.projectileFactory.GetNewGameObject<LinearProjectile>(THROW_AXES);
                    _axe.Launch(_player.spiritPunchLaunchSpot.position,new Vector2(_player.facing,2f));
                    _player.ToUseItemState("UseItem");
                break;
                default:
                    Debug.Log("no items");
                    break;
            }
        }

        // Consumed items already notified inside ItemUsed, so listeners can run twice for one use.
        if(onItemChanges != null) onItemChanges();
    }

    /// <summary>
    /// Clears the given slot, which need not be the current one.
    /// </summary>
    public void ItemUsed(int slot)
    {
        items[slot].itemName = string.Empty;
        if(onItemChanges != null) onItemChanges();
    }

    public void ItemUsed()
    {
        items[currentItem].itemName = string.Empty;        
        if(onItemChanges != null) onItemChanges();
    }

    /// <summary>
    /// Has the same effect as ItemUsed(): clears the current slot and notifies.
    /// </summary>
    public void ItemBreak()
    {
        items[currentItem].itemName = string.Empty;     
        if(onItemChanges != null) onItemChanges();
    }

    public bool HasItem()
    {
        if(items[currentItem].itemName != string.Empty)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Checks only the current slot, not the other slots.
    /// </summary>
    public bool HasItem(string item)
    {
        if(items[currentItem].itemName == item)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Throws KeyNotFoundException when effectName has no container.
    /// </summary>
    public bool IsEffectActive(string effectName)
    {
        return runtimeEffectItems[effectName].active;
    }
}

/// <summary>
/// A class, so assigning items[i].itemName changes the slot held in the list directly.
/// </summary>
public class UseItemStruct
{
	public float duration;
	public string itemName;

    public UseItemStruct()
    {
        itemName = string.Empty;
    }
}

/// <summary>
/// Timer state for one boost effect, counted down by ItemEffectBehavior and switched on by UseItem.
/// </summary>
public class EffectItemContainer
{
    public string key;
    public bool active;
    public float timeLeft;

    public EffectItemContainer(string _key)
    {
        key = _key;
        active = false;
        timeLeft = 0f;
    }
}
/// <summary>
/// One catalog entry: name, category, price, description, display box name and a duration that
/// defaults to 0.
/// </summary>
public class UsableItemDefine
{
    public string name;
    public UsableItemProvider.Categories category;
    public float duration;
    public string description;
    public int price;
    public string displayBoxName;
    public UsableItemDefine(string _name, int _price, string desc, UsableItemProvider.Categories _category, string _displayBoxName, float _duration = 0f)
    {
        name = _name;
        category = _category;
        duration = _duration;
        description = desc;
        price = _price;
        displayBoxName = _displayBoxName;
    }
}
public class ItemEffectBehavior:MonoBehaviour
{
    /// <summary>
    /// Read from StateDispatcher on every access, so a replaced provider is used from the next step
    /// on.
    /// </summary>
    public UsableItemProvider usableItemProvider
    {
      get
      {
         return StateDispatcher.usableItemProvider;
      }
    }

    private void FixedUpdate()
    {
        // Only fields of the stored containers change, not the dictionary itself, so enumeration
        // is not disturbed.
        foreach (var item in usableItemProvider.runtimeEffectItems)
        {
            item.Value.timeLeft -= Time.fixedDeltaTime;
            // Time left is held in 0..10, so stacked durations cap at 10 seconds.
            item.Value.timeLeft = Mathf.Clamp(item.Value.timeLeft, 0f, 10f);
            // With timeLeft clamped at 0 this fires only when it reaches exactly 0: 0.01 rounds up
            // to 1 and stays active, then the next step goes below 0, clamps to 0, plays the sound
            // once and deactivates.
            if(Mathf.CeilToInt(item.Value.timeLeft) <= 0 && item.Value.active)
            {
                StateDispatcher.audioManager.PlayOneShot("ItemDurationDone");
                item.Value.active = false;
            }
        }
    }
}

/// <summary>
/// One-shot timer: a caller arms it by setting timer to a Time.time start, waitTimer and inUse,
/// then polls Tick.
/// </summary>
public class ItemTimer
{
    public float waitTimer;
    public bool inUse;
    public float timer;
    public int itemKey;
    public ItemTimer()
    {
        inUse = false;
    }

    /// <summary>
    /// Returns true once, on the first call after more than waitTimer seconds have passed since
    /// timer, and disarms itself: with timer 10 and waitTimer 2 it fires on the first call after
    /// time 12, and later calls return false.
    /// </summary>
    public bool Tick()
    {
        if(!inUse)
        {
            return false;
        }

        if(inUse && Time.time - timer > waitTimer)
        {
            inUse = false;
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Disarms and zeroes every field so the timer can be armed again.
    /// </summary>
    public void Kill()
    {
        inUse = false;
        timer = 0f;
        itemKey = 0;
        waitTimer = 0f;
    }
}
