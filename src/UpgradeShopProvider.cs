/*
 * Tracks which upgrade set the shop offers as the game advances. progressionList orders four stage
 * names, upgradeShopOrder maps each name to a static table from upgrade key to an int array, and
 * currentGameProgression indexes progressionList. currentShopUpgrades and GetGameProgression both
 * resolve through that index, so IncreaseGameProgression moves both to the next stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class UpgradeShopProvider
{
    public const string TUTORIAL_UPGRADES = "tutorialUpgrades";
    public const string PREJACOUPGRADES = "prejaco";
    public const string POSTJACOUPGRADES = "postjaco";
    public const string REACHEDBIRDROUPGRADES = "reachedbirdro";

    public string[] progressionList;
    // tutorial upgrade lock
    private static Dictionary<string,int[]> TutorialUpgradeDefine = new Dictionary<string,int[]> ()
    {
        {"hp", new int[]{0}},
    };    

    // pre jaco upgrad lock
    private static Dictionary<string,int[]> PreJacoUpgrades = new Dictionary<string,int[]> ()
    {
        {"hp", new int[]{0,500}},
        {"spiritpunch", new int[]{400}}
    };

    // post jaco upgrad lock
    private static Dictionary<string,int[]> PostJacoUpgrades = new Dictionary<string,int[]> ()
    {
        {"hp", new int[]{0,500}},
        {"power", new int[]{600}},
        {"spiritpunch", new int[]{400}},
        {"cashmultiplier",new int[]{450,850}}
    };


    /// <summary>
    /// Each table lists one or more ints per upgrade key, and later stages repeat earlier keys with
    /// more entries. The tables are static, so every instance shares them and any change made
    /// through currentShopUpgrades is seen by all instances.
    /// </summary>
    private static Dictionary<string,int[]> ReachedBirdroUpgrades = new Dictionary<string,int[]> ()
    {
        {"hp", new int[]{0,500,1500}},
        {"power", new int[]{600}},
        {"speed", new int[]{900}},
        {"shoptiers", new int[]{900}},
        {"spiritpunch", new int[]{400,1200}},
        {"itemSlots", new int[]{2500}},
        {"skillpointsm",new int[]{1500}},
        {"cashmultiplier",new int[]{450,850,1300}}

    };
    public Dictionary<string, Dictionary<string, int[]>> upgradeShopOrder;

    public Dictionary<string, int[]> currentShopUpgrades
    {
        get
        {
            // currentGameProgression must stay in 0..3; outside that range the array index throws
            // IndexOutOfRangeException.
            return upgradeShopOrder[progressionList[currentGameProgression]];
        }
    }

    public int currentGameProgression;

    public UpgradeShopProvider()
    {
        progressionList = new string[4];
        progressionList[0] = TUTORIAL_UPGRADES;
        progressionList[1] = PREJACOUPGRADES;
        progressionList[2] = POSTJACOUPGRADES;
        progressionList[3] = REACHEDBIRDROUPGRADES;

        upgradeShopOrder = new Dictionary<string, Dictionary<string, int[]>>();
        upgradeShopOrder.Add(TUTORIAL_UPGRADES,TutorialUpgradeDefine);
        upgradeShopOrder.Add(PREJACOUPGRADES, PreJacoUpgrades);
        upgradeShopOrder.Add(POSTJACOUPGRADES, PostJacoUpgrades);
        upgradeShopOrder.Add(REACHEDBIRDROUPGRADES, ReachedBirdroUpgrades);

        currentGameProgression = 0;
    }

    /// <summary>
    /// No upper bound is applied: three calls from the start reach the last stage, and a fourth
    /// makes currentShopUpgrades and GetGameProgression throw.
    /// </summary>
    public void IncreaseGameProgression()
    {
        currentGameProgression++;
    }

    public string GetGameProgression()
    {
        return progressionList[currentGameProgression];
    }
}
