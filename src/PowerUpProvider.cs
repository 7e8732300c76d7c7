/*
 * Tracks which power-ups the player holds and applies their stat effects through the shared
 * AttributeProvider. Reset builds the powerups dictionary and the avaliablePowerUps key list, and
 * must run before any other member; SoftReset clears every flag on the same entries. A grant goes
 * through SolvePowerUp, which acts only while an entry's value is 0, marks it 1, applies any
 * attribute change and then raises onNewPower. GetChartedUpgrades and GetRandomUpgrade choose
 * among entries still at 0, and the former weights them by the GameStatsProvider charts via
 * GetIdOf.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpProvider
{

    /// <summary>
    /// GREED, BIG_PUNCH and BIG_STOMP are never added by Reset, so looking them up in powerups
    /// throws. BIG_PUNCH and BIG_STOMP also have no GetIdOf case.
    /// </summary>
    public const string HAIR_GEL = "hairgel";
    public const string IRON_FIST = "ironfist";
    public const string STOMP_BOOTS = "stompboots";
    public const string SPEED_CHARM = "speedcharm";
    public const string PLUMBER_CAPE = "plumbercape";
    public const string PIGEON_DOWN = "pigeondown";
    public const string THIRD_JUMP = "thirdjump";
    public const string SPIRIT_PUNCH = "spiritpunch";
    public const string CASH_CHARM = "cashcharm";
    public const string MEDKIT = "medkit";
    public const string BESPOKE_SUIT = "bespokesuit";
    public const string FREEZE_BADGE = "freezebadge";
    public const string BESERK_TOUCH = "beserktouch";
    public const string GREED = "greed";
    public const string GLIDE_PUNCH = "glidepunch";
    public const string BIG_PUNCH = "bigpunch";
    public const string BIG_STOMP = "bigstomp";
    public const string ARMOR = "armor";
    public const string SWAP_PUNCH = "swap_punch";

    /// <summary>
    /// Values are read through GetValue: 0 means not held and 1 means granted. PigeonDownUsed sets
    /// 2, which every filter here treats as neither.
    /// </summary>
    public Dictionary<string, PlayerUpgradeContainer> powerups;

    /// <summary>
    /// Raised by SolvePowerUp after a first grant and its attribute changes.
    /// </summary>
    public Action onNewPower;
    /// <summary>
    /// A copy of the powerups keys, rebuilt by Reset and SoftReset; GetChartedUpgrades walks this
    /// list.
    /// </summary>
    public List<string> avaliablePowerUps;
    

    public void Reset()
    {
        powerups = new Dictionary<string, PlayerUpgradeContainer>();
        powerups.Add(HAIR_GEL               , new PlayerUpgradeContainer("HairGel", "Max hp + 1", HAIR_GEL, 0f, "HairGel"));
        powerups.Add(IRON_FIST              , new PlayerUpgradeContainer("IronFist", "Punches do more damage", IRON_FIST, 0f, "IronPunch"));
        powerups.Add(STOMP_BOOTS            , new PlayerUpgradeContainer("SpikeBoots", "Stomps kill faster", STOMP_BOOTS, 0f, "StompBootsX"));
        powerups.Add(SPEED_CHARM            , new PlayerUpgradeContainer("SpeedCharm", "Move WAY faster", SPEED_CHARM, 0f, "SpeedCharm"));
        powerups.Add(PLUMBER_CAPE           , new PlayerUpgradeContainer("PlumberCape", "Hover in air, when you can't jump", PLUMBER_CAPE, 0f, "PlumberCape"));
        powerups.Add(PIGEON_DOWN            , new PlayerUpgradeContainer("PigeonDown", "Revive from death once",PIGEON_DOWN , 0f, "PigeonDown"));
        powerups.Add(THIRD_JUMP             , new PlayerUpgradeContainer("TripleJump", "Triple jumping unlocked", THIRD_JUMP, 0f, "ThirdJump"));
        powerups.Add(SPIRIT_PUNCH           , new PlayerUpgradeContainer("SpiritPunch", "Launch a projectile when punching", SPIRIT_PUNCH, 0f, "SpiritPunch"));
        powerups.Add(CASH_CHARM             , new PlayerUpgradeContainer("Cash Charm", "Cash is attracted towards you!", CASH_CHARM, 0f, "CashCharmX"));
        powerups.Add(MEDKIT                 , new PlayerUpgradeContainer("Medkit", "Recover Hp to Max", MEDKIT, 0f, "Medkit"));
        powerups.Add(BESPOKE_SUIT           , new PlayerUpgradeContainer("BespokeSuit", "Survive spikes!",BESPOKE_SUIT, 0f, "BespokeSuit"));
        powerups.Add(FREEZE_BADGE           , new PlayerUpgradeContainer("FreezeTime", "Time freezes for a bit after getting hit",FREEZE_BADGE, 0f, "FreezeBadge"));
        powerups.Add(BESERK_TOUCH           , new PlayerUpgradeContainer("Beserk", "Kill most enemies that hit you", BESERK_TOUCH, 0f, "Beserk"));
        powerups.Add(GLIDE_PUNCH            , new PlayerUpgradeContainer("Glide Punch", "Lower gravity when punch gliding", GLIDE_PUNCH, 0f, "PunchGlide"));
        powerups.Add(ARMOR                  , new PlayerUpgradeContainer("Amror", "Reduce all damage to 1", ARMOR, 0f, "Armor"));
        powerups.Add(SWAP_PUNCH             , new PlayerUpgradeContainer("Swap Punch", "Clone your Item via Punches", SWAP_PUNCH, 0f, "SwapPunch"));
        avaliablePowerUps = new List<string>();
        foreach (var item in powerups)
        {
            avaliablePowerUps.Add(item.Key);
        }
    }

    public void SoftReset()
    {
        foreach (var item in powerups)
        {
            // Setting each value to 0 makes every entry, including a used PIGEON_DOWN, grantable
            // again. Attribute levels raised by earlier grants are not touched here.
            item.Value.SetValue(0, false);
        }
        avaliablePowerUps = new List<string>();
        foreach (var item in powerups)
        {
            avaliablePowerUps.Add(item.Key);
        }
    }

    /// <summary>
    /// The first random index is never used. The pick comes from all uncollected entries; with none
    /// left nothing is granted.
    /// </summary>
    public void GetRandomUpgrade()
    {
        var randomIndex = UnityEngine.Random.Range(0,avaliablePowerUps.Count);
        var uncollected = new List<string>();
        foreach (var item in powerups)
        {
            if (item.Value.GetValue() == 0)
            {
                uncollected.Add(item.Key);
            }
        }
        if (uncollected.Count > 0)
        {
            // Unlike GetChartedUpgrades, this ignores chart weights, so each uncollected key has
            // an equal chance.
            GetPowerUp(uncollected[UnityEngine.Random.Range(0, uncollected.Count)]);
        }
    }

    public string[] GetChartedUpgrades()
    {
        // negaJail is kept when no substring below matches. The tests are case-sensitive and run
        // in order, so a stage name containing both "nega" and "hell" uses negaJail.
        float[] chart = GameStatsProvider.negaJail;



        if(StateDispatcher.gameModeProvider.GetCurrentStage().Contains("nega"))
        {
            chart = GameStatsProvider.negaJail;
        }else if(StateDispatcher.gameModeProvider.GetCurrentStage().Contains("aviary"))
        {
            chart = GameStatsProvider.aviary;
        }else if(StateDispatcher.gameModeProvider.GetCurrentStage().Contains("hell"))
        {
            chart = GameStatsProvider.hell;
        }else if(StateDispatcher.gameModeProvider.GetCurrentStage().Contains("ultra"))
        {
            chart = GameStatsProvider.ultra;
        }

        Debug.Log(chart.Length);

        List<string> table = new List<string>();
        List<string> uncollected = new List<string>();

        for (int i = 0; i < avaliablePowerUps.Count; i++)
        {
            // Filtering on value 0 leaves out held power-ups and a used PIGEON_DOWN (value 2).
            if (powerups[avaliablePowerUps[i]].GetValue() == 0)
            {

                uncollected.Add(avaliablePowerUps[i]);
                
            }            
        }

        for (int i = 0; i < uncollected.Count; i++)
        {

            // The weight times 100 becomes a copy count. The loop runs while j < instances, so
            // 0.75 gives 75 copies, and a weight of 0 gives none, which makes that entry
            // unpickable.
            float instances = chart[GetIdOf(uncollected[i])] * 100f ;
            for (int j = 0; j < instances; j++)
            {
                table.Add(uncollected[i]);
            }
        }

        // Each pick removes all copies of its choice, so the four results are distinct and later
        // picks are weighted only among what remains. The table must hold at least four distinct
        // keys, since Range(0, 0) returns 0 and indexing an empty list throws.
        string[] unlockPowers = new string[4];

        // The integer Range excludes its maximum, so idx stays below Count.
        var idx = UnityEngine.Random.Range(0, table.Count);
        unlockPowers[0] = table[idx];
        table.RemoveAll(item => item == unlockPowers[0]);
        idx = UnityEngine.Random.Range(0, table.Count);
        unlockPowers[1] = table[idx];
        table.RemoveAll(item => item == unlockPowers[1]);
        idx = UnityEngine.Random.Range(0, table.Count);
        unlockPowers[2] = table[idx];
        table.RemoveAll(item => item == unlockPowers[2]);
        idx = UnityEngine.Random.Range(0, table.Count);
        unlockPowers[3] = table[idx];
        table.RemoveAll(item => item == unlockPowers[3]);

   

        return unlockPowers;
    }

    public int GetIdOf(string name)
    {
        // Maps a key to its chart column 0..16. Unknown keys fall through to 0, the same column as
        // HAIR_GEL.
        var id = 0;

        switch (name)
        {
            case HAIR_GEL:
                id = 0;
                break;
            case IRON_FIST:
                id = 1;
                break;
            case STOMP_BOOTS:
                id = 2;
                break;
            case SPEED_CHARM:
                id = 3;
                break;
            case PLUMBER_CAPE:
                id = 4;
                break;
            case PIGEON_DOWN:
                id = 5;
                break;
            case THIRD_JUMP:
                id = 6;
                break;
            case SPIRIT_PUNCH:
                id = 7;
                break;
            case CASH_CHARM:
                id = 8;
                break;
            case MEDKIT:
                id = 9;
                break;
            case BESPOKE_SUIT:
                id = 10;
                break;
            case FREEZE_BADGE:
                id = 11;
                break;
            case BESERK_TOUCH:
                id = 12;
                break;
            case GREED:
                id = 13;
                break;
            case GLIDE_PUNCH:
                id = 14;
                break;
            case ARMOR:
                id = 15;
                break;
            case SWAP_PUNCH:
                id = 16;
                break;
            default:
                break;
        }


        return id;
    }

    public void DebugItemTester()
    {
        // Input.GetKeyDown is true only during the frame the key goes down, so this works only
        // when called every frame. Grants go through GetPowerUp, so a power-up already held is not
        // affected.
        if (Input.GetKeyDown(KeyCode.I))
        {
            GetPowerUp(BESPOKE_SUIT);
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            GetPowerUp(THIRD_JUMP);
        }

    }

    public string GetPowers()
    {
        // Joins each held entry's name field, each followed by a newline, and returns an empty
        // string when nothing is held.
        string powers = string.Empty;
        foreach (var item in powerups)
        {
            if (item.Value.GetValue() == 1f)
            {
                powers = powers + item.Value.name + "\n";
            }
        }

        return powers;
    }

    /// <summary>
    /// Returns keys rather than name fields, and only for entries whose value is exactly 1.
    /// </summary>
    public List<string> GetPowersListMain()
    {
        List<string> powers = new List<string>();
        foreach (var item in powerups)
        {
            if (item.Value.GetValue() == 1f)
            {
                powers.Add(item.Key);
            }
        }

        return powers;
    }

    public List<string> GetPowersList()
    {
        // Lists every key, whatever its state.
        List<string> powers = new List<string>();
        foreach (var item in powerups)
        {
            powers.Add(item.Key);
        }

        return powers;
    }

    public void GetPowerUp(string powername)
    {
        SolvePowerUp(powername);
    }

    public void GetPowerUp(PowerUpRequestItem request)
    {
        SolvePowerUp(request.name);
    }

    public void SolvePowerUp(string powername)
    {
        // Only an entry at 0 is processed, so a repeat grant, or a PIGEON_DOWN already used (2),
        // does nothing and raises no event.
        if(powerups[powername].GetValue() == 0 )
        {
            powerups[powername].SetValue(1, false);

            switch (powername)
            {
                case MEDKIT:
                    // Adds the full max to HP, and the clamp caps the sum: HP 1 of 3 becomes 3.
                    StateDispatcher.playerUpgradeProvider.attributeProvider.IncreaseRValue(AttributeProvider.HP, StateDispatcher.playerUpgradeProvider.attributeProvider.GetMaxValue(AttributeProvider.HP));
                    break;
                case HAIR_GEL:
                   // LevelUp moves HP from index 1 to 2, raising the max from 3 to 4 without a
                   // refill, then adds 1: HP 2 of 3 becomes 3 of 4.
                   StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp(AttributeProvider.HP);
                   StateDispatcher.playerUpgradeProvider.attributeProvider.IncreaseRValue(AttributeProvider.HP,1);
                    break;
                case IRON_FIST:
                    // From level 0 this raises POWER from 2 to 3 and SPIRIT_PUNCH from 1 to 2.
                    StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp(AttributeProvider.POWER);
                    StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp(AttributeProvider.SPIRIT_PUNCH);
                    break;
                case STOMP_BOOTS:
                    StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp(AttributeProvider.STOMP_POWER);
                    break;
                case SPEED_CHARM:
                    StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp(AttributeProvider.SPEED);
                    break;
                case THIRD_JUMP:
                    // Raises the JUMP_CHARGES ceiling from 2 to 3 while leaving its live value as
                    // it is.
                    StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp(AttributeProvider.JUMP_CHARGES);
                    break;
                case BESPOKE_SUIT:
                    // Moves SPIKE_RESISTANCE's max from 0 to 1.
                    StateDispatcher.playerUpgradeProvider.attributeProvider.LevelUp(AttributeProvider.SPIKE_RESISTANCE);
                    break;
                // Power-ups without a case, such as PLUMBER_CAPE or PIGEON_DOWN, only set their
                // flag here.
                default:
                    break;
            }

            if (onNewPower != null)
            {

                onNewPower();
            }
        }
    }

    public bool HasPowerUp(string key)
    {
        // Throws KeyNotFoundException for keys that Reset never added.
        return powerups[key].has();
    }

    public void PigeonDownUsed()
    {
        // Value 2 keeps PIGEON_DOWN out of both the uncollected filters and the held lists until
        // SoftReset.
        powerups[PIGEON_DOWN].SetValue(2,false);
    }
}
