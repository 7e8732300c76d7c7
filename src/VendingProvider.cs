/*
 * Builds three-item shop offers and applies their purchases through the shared StateDispatcher
 * providers. GetVendingRequest reseeds Unity's random generator, picks one of three item shop
 * kinds and fills three offers from the usable item catalogue. Depending on player hp and stage
 * number, it may then swap the first offer for an hp recovery or max hp offer, and it shuffles the
 * list. Each offer carries a processor method as its purchase callback, which charges the cost
 * from cash and applies the effect. PromptHPUpgrade builds a lone max hp offer outside that random
 * flow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VendingProvider
{
    /// <summary>
    /// Shop kind labels held in a request's r_type.
    /// </summary>
    public const string VEN_CASHSMALL = "cash small drop";
    public const string VEN_CASHBIG = "cash big drop";
    public const string VEN_ACTION = "3 action item shop";
    public const string VEN_PASSIVE = "2 passive item shop";
    public const string VEN_BOOST = "1 boost item shop";
    public const string VEN_MEDICAL = "Medical station";
    public const string VEN_HPUPGRADE = "Hp Upgrade Shop";
    public const string VEN_ENEMY = "Enemy Vending Machine";
    public const string VEN_ITEM = "Drop 1 item";
    /// <summary>
    /// Names given to the two hp offers, which callbacks receive as vri.name.
    /// </summary>
    public const string HP_UPGRADE = "hp upgrade";
    public const string HP_RECOVER = "hp recover";
    /// <summary>
    /// The only kinds drawn at random; medical and hp upgrade kinds are set solely by the checks
    /// after the switch.
    /// </summary>
    string[] r_types = new string[] { VEN_ACTION, VEN_PASSIVE, VEN_BOOST };

    public VendingProvider(){}

    /// <summary>
    /// Single-offer request selling +1 max hp for 7000 cash through MaxHpProcessor.
    /// </summary>
    public VendingRequest PromptHPUpgrade()
    {
        VendingRequest res;
        res.r_type = VEN_HPUPGRADE;
        res.items = new List<VendRequestItem>();
        VendRequestItem vri = new VendRequestItem("HairOil");
        vri.name = HP_UPGRADE;
        vri.description = "+1 Max Hp";
        vri.cost = 7000;
        vri.purchaseCallback = MaxHpProcessor;
        res.items.Add(vri);
        return res;
    }

    public VendingRequest GetVendingRequest()
    {
        // Seeds Unity's global generator with the clock second, 0 to 59, so calls in the same
        // second pick the same shop kind; the reseed also affects every other use of
        // UnityEngine.Random.
        UnityEngine.Random.InitState(System.DateTime.Now.Second);
        int typeIndex = UnityEngine.Random.Range(0, r_types.Length);
        VendingRequest res;
        float playerhp = StateDispatcher.playerUpgradeProvider.attributeProvider.hp;

        res.r_type = r_types[typeIndex];
        res.items = new List<VendRequestItem>();
        switch (res.r_type)
        {
            case VEN_ACTION:
                // Each picked name is a key into usableItems, whose display box name, description
                // and price are copied into the offer.
                string[] actionItemNames = StateDispatcher.usableItemProvider.GetMulitpleRandomActionItems(3);
                for (int i = 0; i < actionItemNames.Length; i++)
                {
                    VendRequestItem vri = new VendRequestItem(StateDispatcher.usableItemProvider.usableItems[actionItemNames[i]].displayBoxName);
                    vri.name = actionItemNames[i];
                    vri.description = StateDispatcher.usableItemProvider.usableItems[vri.name].description;
                    vri.cost = StateDispatcher.usableItemProvider.usableItems[vri.name].price;
                    vri.purchaseCallback = PurchaseProcessor;
                    res.items.Add(vri);
                }
                break;
            case VEN_PASSIVE:
                string[] passiveItemNames = StateDispatcher.usableItemProvider.GetMulitpleRandomPassiveItems(3);
                for (int i = 0; i < passiveItemNames.Length; i++)
                {
                    VendRequestItem vri = new VendRequestItem(StateDispatcher.usableItemProvider.usableItems[passiveItemNames[i]].displayBoxName);
                    vri.name = passiveItemNames[i];
                    vri.description = StateDispatcher.usableItemProvider.usableItems[vri.name].description;
                    vri.cost = StateDispatcher.usableItemProvider.usableItems[vri.name].price;
                    vri.purchaseCallback = PurchaseProcessor;
                    res.items.Add(vri);
                }
                break;
            // Two passive picks and one action pick, each drawn by a separate call.
            case VEN_BOOST:
                string[] passiveNAction = new string[3];
                passiveNAction[0] = StateDispatcher.usableItemProvider.GetRandomPassiveItem();
                passiveNAction[1] = StateDispatcher.usableItemProvider.GetRandomPassiveItem();
                passiveNAction[2] = StateDispatcher.usableItemProvider.GetRandomActionItem();
                for (int i = 0; i < passiveNAction.Length; i++)
                {
                    VendRequestItem vri = new VendRequestItem(StateDispatcher.usableItemProvider.usableItems[passiveNAction[i]].displayBoxName);
                    vri.name = passiveNAction[i];
                    vri.description = StateDispatcher.usableItemProvider.usableItems[vri.name].description;
                    vri.cost = StateDispatcher.usableItemProvider.usableItems[vri.name].price;
                    vri.purchaseCallback = PurchaseProcessor;
                    res.items.Add(vri);
                }
                break;
            default:
                string[] actionNPassive = new string[3];
                string[] actionPassivePicks = StateDispatcher.usableItemProvider.GetMulitpleRandomActionPassiveItems(2);
                actionNPassive[0] = actionPassivePicks[0];
                actionNPassive[1] = actionPassivePicks[1];
                actionNPassive[2] = StateDispatcher.usableItemProvider.GetRandomPassiveItem();
                for (int i = 0; i < actionNPassive.Length; i++)
                {
                    VendRequestItem vri = new VendRequestItem(StateDispatcher.usableItemProvider.usableItems[actionNPassive[i]].displayBoxName);
                    vri.name = actionNPassive[i];
                    vri.description = StateDispatcher.usableItemProvider.usableItems[vri.name].description;
                    vri.cost = StateDispatcher.usableItemProvider.usableItems[vri.name].price;
                    vri.purchaseCallback = PurchaseProcessor;
                    res.items.Add(vri);
                }
                break;
        }
        // On an odd stage with hp at 3 or less, a roll below 0.89 turns this into a medical
        // station; stage 3 at hp 2 with roll 0.5 qualifies, while stage 4 never does.
        if (playerhp <= 3 && StateDispatcher.gameModeProvider.currentStage % 2 != 0)
        {
            float roll = UnityEngine.Random.Range(0.0f, 1.0f);
            if (roll < 0.89f)
            {
                res.r_type = VEN_MEDICAL;
                VendRequestItem addItem = new VendRequestItem("HpRecover");
                addItem.name = HP_RECOVER;
                addItem.description = "INSTANT Recover 1 of hp";
                addItem.cost = 4500;
                addItem.purchaseCallback = MedicalProcessor;
                // Dropping the first offer keeps the list at three once the extra offer is
                // appended.
                if (res.items.Count == 3)
                {
                    res.items.RemoveAt(0);
                }
                res.items.Add(addItem);
            }
        }
        // Stages 4, 8, 12 and so on become hp upgrade shops; these are even, so this never stacks
        // with the medical offer above.
        if (StateDispatcher.gameModeProvider.currentStage % 4 == 0)
        {
            res.r_type = VEN_HPUPGRADE;
            VendRequestItem addItem = new VendRequestItem("HairOil");
            addItem.name = HP_UPGRADE;
            addItem.description = "INSTANT Max hp + 1";
            addItem.cost = 7000;
            addItem.purchaseCallback = MaxHpProcessor;
            if (res.items.Count == 3)
            {
                res.items.RemoveAt(0);
            }
            res.items.Add(addItem);
        }
        // Shuffles so the added offer does not always sit last, drawing from the same reseeded
        // generator.
        res.items.Shuffle();
        return res;
    }

    /// <summary>
    /// Subtracts the cost from cash, then grants the item by its name; cash is not compared with
    /// the cost here.
    /// </summary>
    public void PurchaseProcessor(VendRequestItem vri)
    {
        float currCash = StateDispatcher.playerUpgradeProvider.attributeProvider.Cash;
        float cost = vri.cost;
        float newVal = currCash - cost;
        StateDispatcher.playerUpgradeProvider.attributeProvider.SetIn("cash", newVal);
        StateDispatcher.usableItemProvider.PickUpItem(vri.name);
    }

    /// <summary>
    /// Charges the cost and adds 1 to the current hp value.
    /// </summary>
    public void MedicalProcessor(VendRequestItem vri)
    {
        float currCash = StateDispatcher.playerUpgradeProvider.attributeProvider.Cash;
        float cost = vri.cost;
        float newVal = currCash - cost;
        StateDispatcher.playerUpgradeProvider.attributeProvider.SetIn("cash", newVal);
        StateDispatcher.playerUpgradeProvider.attributeProvider.IncreaseRValue("hp", 1);
    }

    /// <summary>
    /// Charges the cost, levels up the hp attribute, then adds 1 to its current value.
    /// </summary>
    public void MaxHpProcessor(VendRequestItem vri)
    {
        float currCash = StateDispatcher.playerUpgradeProvider.attributeProvider.Cash;
        float cost = vri.cost;
        float newVal = currCash - cost;
        StateDispatcher.playerUpgradeProvider.attributeProvider.SetIn("cash", newVal);
        StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp("hp");
        StateDispatcher.playerUpgradeProvider.attributeProvider.IncreaseRValue("hp", 1);
    }
}
/// <summary>
/// One offer: name keys the purchase, either a usableItems entry or an hp offer name, and cost is
/// charged from cash by the callback.
/// </summary>
public class VendRequestItem
{
    public string name;
    public string description;
    public int cost;
    public bool bought;
    public string displayBoxName;
    /// <summary>
    /// Receives the offer itself; VendingProvider sets it to one of its processor methods.
    /// </summary>
    public Action<VendRequestItem> purchaseCallback;

    public VendRequestItem(string _displayBoxName)
    {
        displayBoxName = _displayBoxName;
    }

    /// <summary>
    /// Only marks the offer bought; it neither charges cash nor invokes purchaseCallback.
    /// </summary>
    public void BuyThis()
    {
        bought = true;
    }
}
