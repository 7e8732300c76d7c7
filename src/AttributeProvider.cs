/*
 * Holds the player's numeric stats as PlayerAttributeContainer entries keyed by the string
 * constants below, and exposes them through key-based helpers and a few typed properties. Reset
 * must run first, because it creates the dictionary and every entry. SoftReset later restores only
 * some runtime values and levels on those same entries. Each entry reports changes to its runtime
 * value through its own onSetPlayerStat, which LinkCallBack fills from this class's delegate, so
 * LinkCallBack has to run again after every Reset. Cash pickups feed three counters at once and
 * can grant an extra life once the CASH_LIFE counter passes 15000.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AttributeProvider
{
    public const string LIVES             = "lives";
    public const string HP                = "hp";
    public const string SPEED             = "speed";
    public const string POWER             = "power";
    public const string STOMP_POWER       = "stomppower";
    public const string WEAPON_POWER      = "weaponpower";
    public const string SPIRIT_PUNCH      = "spiritpunch";
    public const string CASH_LIFE         = "cash_life";
    public const string SPIKE_RESISTANCE  = "spikeresitance";
    public const string GRAVITY           = "gravity";
    public const string JUMP_CHARGES      = "jumpCharges";
    public const string ITEM_SLOTS        = "itemSlots";
    /// <summary>
    /// EXP_POINTS backs the Gems property and the main level-up methods, whose cost is this entry's
    /// current max value.
    /// </summary>
    public const string EXP_POINTS        = "activeGems";
    public const string CASH              = "cash";
    public const string TOTAL_CASH        = "totalcash";
    public const string SKILL_POINTS      = "skillpoints";
    public const string INVINCIBLE        = "invincible";
    public const string MAX_DAMAGE        = "max_damage";
    public const string SHOP_TIERS        = "shoptiers";
    public const string SHOP_TIER_MULTIPLIER = "shopTiemultiplier";
    public const string SKILL_POINTS_MULTIPLIER = "skillpointsm";
    public const string CASH_MULTIPLIER = "cashmultiplier";
    public const string VIEW_SECRET_BONUS = "viewsecretbonus";

    /// <summary>
    /// Only Reset creates this. Every other member indexes it directly, so a call before Reset
    /// fails on null, and a key that Reset never added throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, PlayerAttributeContainer> attributes;

    /// <summary>
    /// Never invoked in this class. LinkCallBack copies it onto each container, and the container
    /// then calls it with its own name whenever its runtimeValue is assigned.
    /// </summary>
    public Action<string> onSetPlayerStat;

    public float Gems
    {
        // Unlike Cash and SkillPoints, this setter replaces the stored value. EXP_POINTS has no
        // clamp, so any number is kept as given.
        set { SetIn(EXP_POINTS, value); }
        get { return attributes[EXP_POINTS].runtimeValue; }
    }


    public float Cash
    {
        set
        {
            // Only positive amounts count toward TOTAL_CASH and the extra-life counter. The CASH
            // balance below is credited in every case.
            if(value > 0)
            {
                // Each amount is scaled by CASH_MULTIPLIER's current max, floored, and kept within
                // 1..999999999. With that table's single entry 100, assigning 3 adds 300 here, to
                // CASH_LIFE and to CASH.
                attributes[TOTAL_CASH].runtimeValue +=Mathf.Floor(Mathf.Clamp(value * attributes[CASH_MULTIPLIER].maxValue, 1f, 999999999));
                attributes[CASH_LIFE].runtimeValue += Mathf.Floor(Mathf.Clamp(value * attributes[CASH_MULTIPLIER].maxValue, 1f, 999999999));
                // At most one life is granted per assignment. With CASH_LIFE at 14900, adding 2
                // gives 15100, so LIVES goes up by one and CASH_LIFE restarts at 100. A remainder
                // still above 15000 is only checked again on the next positive assignment.
                if (attributes[CASH_LIFE].runtimeValue > 15000)
                {
                    var remainder = attributes[CASH_LIFE].runtimeValue - 15000;
                    DoPlusPlus(LIVES);
                    SetIn(CASH_LIFE, remainder);
                    Debug.Log("add life");
                }
                
            }
            
            // Assigning adds the scaled amount on top of the current balance rather than replacing
            // it.
            attributes[CASH].runtimeValue += Mathf.Floor(Mathf.Clamp(value * attributes[CASH_MULTIPLIER].maxValue, 1f, 999999999 ));
        }
        get { return attributes[CASH].runtimeValue; }
    }

    public float SkillPoints
    {
        // Like Cash, assigning adds to the stored value. SKILL_POINTS is unclamped, so the sum is
        // stored as is.
        set { attributes[SKILL_POINTS].runtimeValue += value; }
        get { return attributes[SKILL_POINTS].runtimeValue; }
    }

    public float hp
    {
        get { return attributes[HP].runtimeValue; }
    }

    public void Reset()
    {
        // Builds a new dictionary, so containers from an earlier Reset are dropped along with
        // their callbacks.
        attributes = new Dictionary<string, PlayerAttributeContainer>();
        attributes.Add(HP               , new PlayerAttributeContainer(HP, "player hp runtime", new float[] { 2, 3, 4, 5, 6,7,8,9,10,11 }));
        attributes[HP].clampMax = true;
        // Level 1 of the HP table gives a max of 3. clampMax is set before the increase, so HP
        // starts at 3 and later changes stay within 0..max.
        attributes[HP].currentProgression = 1;
        IncreaseRValue(HP, attributes[HP].maxValue);

        attributes.Add(SHOP_TIERS, new PlayerAttributeContainer(SHOP_TIERS, "player hp runtime", new float[] { 2.3f, 2, 1.7f, 1.5f, 1.3f, 1, .9f,.75f }));
        attributes[SHOP_TIERS].clampMax = true;
        // SHOP_TIERS and SHOP_TIER_MULTIPLIER start at level 0, so their max values read 2.3 and
        // 1.
        attributes[SHOP_TIERS].currentProgression = 0;
        
        attributes.Add(SHOP_TIER_MULTIPLIER, new PlayerAttributeContainer(SHOP_TIER_MULTIPLIER, "player hp runtime", new float[] { 1f, 1.2f, 1.25f, 1.3f, 1.4f, 1.5f, 1.6f, 1.65f, 1.75f, 1.8f, 1.85f, 1.9f, 2f }));
        attributes[SHOP_TIER_MULTIPLIER].clampMax = true;
        attributes[SHOP_TIER_MULTIPLIER].currentProgression = 0;

        // Entries with no currentProgression line keep the constructor's level 0, so SPEED, POWER
        // and STOMP_POWER start at the first value in their tables.
        attributes.Add(SPEED            , new PlayerAttributeContainer(SPEED, "player speed run time", new float[] { 115f, 130f }));
        attributes[SPEED].clampMax = true;

        attributes.Add(POWER            , new PlayerAttributeContainer(POWER, "player power run time", new float[] { 2, 3 }));
        attributes[POWER].clampMax = true;
        attributes.Add(STOMP_POWER      , new PlayerAttributeContainer(STOMP_POWER, "player power run time", new float[] { 1, 2 }));
        attributes[STOMP_POWER].clampMax = true;
        attributes.Add(SPIRIT_PUNCH     , new PlayerAttributeContainer(SPIRIT_PUNCH, "can the player use spirit punch and total damage", new float[] { 1, 2 }));
        attributes[SPIRIT_PUNCH].currentProgression = 0;
        attributes[SPIRIT_PUNCH].clampMax = true;
        attributes.Add(WEAPON_POWER     , new PlayerAttributeContainer(WEAPON_POWER, "player power run time", new float[] { 3 }));
        attributes[WEAPON_POWER].clampMax = true;
        attributes.Add(JUMP_CHARGES     , new PlayerAttributeContainer(JUMP_CHARGES, "player jump Charges runtime", new float[] { 2, 3 }));
        attributes[JUMP_CHARGES].currentProgression = 0;
        // JUMP_CHARGES starts at 2 with a ceiling of 2. A LevelUp to index 1 raises the ceiling to
        // 3, but without maximizeValue the live value stays 2 until it is assigned again.
        attributes[JUMP_CHARGES].runtimeValue = 2;
        attributes[JUMP_CHARGES].clampMax = true;
        attributes.Add(ITEM_SLOTS       , new PlayerAttributeContainer(ITEM_SLOTS, "player Itemslots runtime", new float[] { 1 }));
        attributes[ITEM_SLOTS].currentProgression = 0;
        // With maximizeValue set, each LevelUp on ITEM_SLOTS also sets its live value to the new
        // max. Its table has one entry, so that max stays 1.
        attributes[ITEM_SLOTS].maximizeValue = true;
        attributes[ITEM_SLOTS].clampMax = true;
        attributes.Add(SKILL_POINTS_MULTIPLIER, new PlayerAttributeContainer(SKILL_POINTS_MULTIPLIER, "increase points earned after clearing area", new float[] { .75f,1f,1.25f,1.6f }));
        attributes[SKILL_POINTS_MULTIPLIER].clampMax = true;
        // The single entry 100 is the factor the Cash setter applies to every amount.
        attributes.Add(CASH_MULTIPLIER          , new PlayerAttributeContainer(CASH_MULTIPLIER, "increases cash reward in collectables", new float[] {100f}));
        attributes[CASH_MULTIPLIER].currentProgression = 0;
        attributes[ITEM_SLOTS].maximizeValue = true;
        attributes[CASH_MULTIPLIER].clampMax = true;
        // No entry from here on sets clampMax, so runtime values are unbounded. The large
        // single-entry tables only affect AtMax and GetMaxValue, while EXP_POINTS's 2 is the gem
        // cost of each main level.
        attributes.Add(EXP_POINTS       , new PlayerAttributeContainer(EXP_POINTS,   "gems avaliable for spending", new float[] {2 }));
        attributes.Add(INVINCIBLE       , new PlayerAttributeContainer(INVINCIBLE,   "is player invincible", new float[] { 0,1 }));
        attributes.Add(MAX_DAMAGE       , new PlayerAttributeContainer(MAX_DAMAGE,   "player hits with max damage", new float[] { 0, 1 }));
        attributes.Add(GRAVITY          , new PlayerAttributeContainer(GRAVITY,      "player gravity", new float[] { 500f }));
        // A table of 0 and 1 makes the max 0 at level 0 and 1 after one LevelUp, which is what
        // BESPOKE_SUIT does to this entry in PowerUpProvider.
        attributes.Add(SPIKE_RESISTANCE , new PlayerAttributeContainer(SPIKE_RESISTANCE, "prevents player from instant death on spikes", new float[] {0 ,1}));
        attributes.Add(CASH             , new PlayerAttributeContainer(CASH,         "cash avaliable for spending", new float[] { 100000000 }));
        attributes.Add(LIVES            , new PlayerAttributeContainer(LIVES,        "Lives left", new float[] { 9 }));
        // LIVES is unclamped, so lives earned from cash can go past the listed 9.
        attributes[LIVES].runtimeValue = 2;
        attributes.Add(TOTAL_CASH       , new PlayerAttributeContainer(TOTAL_CASH,   "total cash collected in run", new float[] {100000000}));
        attributes.Add(CASH_LIFE        , new PlayerAttributeContainer(CASH_LIFE,   "total cash collected in run", new float[] {100000000}));
        attributes.Add(SKILL_POINTS     , new PlayerAttributeContainer(SKILL_POINTS, "skill points avaliable for using", new float[] { 100000000 }));
    }

    public void SoftReset()
    {
        // HP's level returns to 1 before its runtime is set, so the clamp uses max 3 and HP
        // refills to 3.
        attributes[HP].currentProgression = 1;
        attributes[HP].runtimeValue = attributes[HP].maxValue;
        attributes[POWER].currentProgression = 0;
        attributes[SPEED].currentProgression = 0;
        attributes[STOMP_POWER].currentProgression = 0;
        attributes[SPIRIT_PUNCH].currentProgression = 0;
        attributes[JUMP_CHARGES].runtimeValue = 2;
        attributes[JUMP_CHARGES].currentProgression = 0;
        // Run counters are zeroed through the setters, so linked callbacks fire for each one.
        attributes[CASH].runtimeValue = 0;
        attributes[LIVES].runtimeValue = 2;
        attributes[TOTAL_CASH].runtimeValue = 0;
        attributes[CASH_LIFE].runtimeValue = 0;
        attributes[EXP_POINTS].runtimeValue = 0;
        // SHOP_TIERS, SKILL_POINTS, SPIKE_RESISTANCE, ITEM_SLOTS, CASH_MULTIPLIER,
        // SKILL_POINTS_MULTIPLIER and EXP_POINTS's level are left as they are.
        attributes[SHOP_TIER_MULTIPLIER].currentProgression = 0;
    }

    public int ExpForNextLevel()
    {
        // Truncates the current gem cost to int. With the table {2} this is 2 at every level,
        // because maxValue falls back to the last entry once the level passes the end.
        return (int)attributes[EXP_POINTS].maxValue;
    }

    public void MainExpLevelUp()
    {
        // There is no balance check here; CanMainExpLevelUp holds the matching test. The cost is
        // taken before LevelUp so it uses the current level's max: 5 gems become 3.
        Gems -= attributes[EXP_POINTS].maxValue;
        attributes[EXP_POINTS].LevelUp();
    }

    public bool CanMainExpLevelUp()
    {
        // A balance exactly equal to the cost qualifies.
        if (Gems >= attributes[EXP_POINTS].maxValue)
        {
            return true;
        }

        return false;
    }

    public void HookLinkCallbacks(Action<string> callback)
    {
        foreach (KeyValuePair<string, PlayerAttributeContainer> entry in attributes)
        {
            entry.Value.onSetPlayerStat = null;
            // Assignment replaces whatever delegate the container had, so only the given callback
            // remains, and passing null unhooks every entry.
            entry.Value.onSetPlayerStat = callback;

        }
    }

    public void LinkCallBack()
    {
        // Containers built by Reset have no callback, so this is needed after each Reset for
        // changes to be reported.
        HookLinkCallbacks(onSetPlayerStat);
    }

    public void ClearListeners()
    {
       ClearHookLinkCallbacks();
        // The provider's own delegate is cleared after the containers', so a later LinkCallBack
        // copies null unless a new listener is set first.
        onSetPlayerStat = null;
    }

    public void ClearHookLinkCallbacks()
    {
        foreach (KeyValuePair<string, PlayerAttributeContainer> entry in attributes)
        {
            if (entry.Value.onSetPlayerStat != null)
            {
                entry.Value.onSetPlayerStat = null;
            }
        }
    }

    public void CeilRuntime(string attributeKey)
    {

        // Assigns through the setter, so the clamp and the callback both apply: 2.3 becomes 3.
        attributes[attributeKey].runtimeValue = Mathf.Ceil(attributes[attributeKey].runtimeValue);
    }

    public string GetDesc(string attributeKey)
    {
        return attributes[attributeKey].description;
    }

    public bool AtMax(string attributeKey)
    {
        // Compares the floats for exact equality, so a runtime of 2.9999 against a max of 3 is
        // false.
        return attributes[attributeKey].AtMax();
    }


    public void SetRMax(string attributeKey)
    {
        attributes[attributeKey].runtimeValue = attributes[attributeKey].maxValue;
    }

    public void SetIn(string attributeKey, float value)
    {

        // Overwrites the value, subject to the entry's clamp: HP set to 10 while its max is 3
        // stores 3.
        attributes[attributeKey].runtimeValue = value;
    }

    public void DoPlusPlus(string attributeKey)
    {
        // Goes through the setter, so a clamped attribute already at its max stays there.
        attributes[attributeKey].runtimeValue++;
    }

    public void DoMinusMinus(string attributeKey)
    {
        attributes[attributeKey].runtimeValue--;
    }


    public void DecreaseRvalue(string attributeKey, float amount)
    {

        // Uses the magnitude of amount, so -1 and 1 both subtract 1, and clamped entries stop at
        // 0.
        attributes[attributeKey].runtimeValue -= Mathf.Abs(amount);
    }

    public void IncreaseRValue(string attributeKey, float amount)
    {

        // The sign of amount never decides the direction; the value only goes up.
        attributes[attributeKey].runtimeValue += Mathf.Abs(amount);
    }

    public void IncreaseRValueWithModifier(string attributeKey, string modifier, float amount)
    {
        // Adds |amount| times the attribute's own max. Amount 2 on HP with max 3 adds 6, and the
        // clamp then cuts the result to 3.
        attributes[attributeKey].runtimeValue += Mathf.Abs(amount) * attributes[attributeKey].maxValue;
    }

    public void LevelUp(string attributeKey)
    {
        // Raises the level index only. The live value moves only for entries with maximizeValue
        // set.
        attributes[attributeKey].LevelUp();
    }

    public void LevelDown(string attributeKey)
    {
        // Lowers the index without touching the live value, so a clamped value can stay above the
        // new max until its next assignment.
        attributes[attributeKey].LevelDown();
    }

    public float GetMaxValue(string attributeKey)
    {

        return attributes[attributeKey].maxValue;
    }

    public float GetRuntimeValue(string attributeKey)
    {
        return attributes[attributeKey].runtimeValue;
    }

    public int GetCurrentProgress(string attributeKey)
    {
        return attributes[attributeKey].currentProgression;
    }
}
