/*
 * Accumulates end-of-stage score in four bonus categories keyed by the constants. GetSkillTotal
 * then sums them, applies a random multiplier, stores the result under SKILL_TOTAL and awards it
 * as skill points. Reset builds a new dictionary, while SoftReset zeroes the same five keys in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResultsProvider 
{
    public const string STAGE_BONUS = "statebonus";
    public const string REGULAR_BONUS = "regularbonus";
    public const string SPECIAL_BONUS = "specialbonus";
    public const string CASH_BONUS = "CASH_BONUS";
    public const string SKILL_TOTAL = "SKILL_TOTAL";

    public Dictionary<string,float> scoreCategories;
    public ResultsProvider()
    {
        Reset();
    }
    
    public void Reset()
    {
        scoreCategories = new Dictionary<string,float>();
        scoreCategories.Add(STAGE_BONUS,0f);
        scoreCategories.Add(REGULAR_BONUS,0f);
        scoreCategories.Add(SPECIAL_BONUS,0f);
        scoreCategories.Add(CASH_BONUS,0f);
        scoreCategories.Add(SKILL_TOTAL,0f);
    }

    public void AddStageBonus(string stage)
    {
        // Weights the stage's score by 65, so a stage score of 2 adds 130.
        scoreCategories[STAGE_BONUS] += GameStatsProvider.stagesScores[stage] * 65f;
    }
    public void AddRegularBonus(float amount)
    {
        scoreCategories[REGULAR_BONUS] += amount;
    }
    public void AddSpecialBonus(float amount)
    {
        scoreCategories[SPECIAL_BONUS] += amount;
    }
    public void AddCashBonus(float amount)
    {
        // Cash counts 2.5 times, so 100 cash adds 250.
        scoreCategories[CASH_BONUS] += amount * 2.5f;
    }

    public void GetSkillTotal()
    {
        // Sums the four bonuses, scales by a multiplier between 1.1 and 1.4 and grants the
        // rounded-up result: a sum of 200 at 1.25 stores 250 and adds 250 skillpoints. The
        // categories are not cleared here, so each call rolls a new multiplier and grants points
        // again.
        float total = 0; 
        total +=  scoreCategories[STAGE_BONUS] +  scoreCategories[REGULAR_BONUS] +  scoreCategories[SPECIAL_BONUS] +  scoreCategories[CASH_BONUS];
        total *= Random.Range(1.1f,1.4f);//randmon skill muts
        scoreCategories[SKILL_TOTAL] = total;
        StateDispatcher.playerUpgradeProvider.attributeProvider.IncreaseRValue("skillpoints",Mathf.Ceil(total));
    }
    public void SoftReset()
    {
        scoreCategories[STAGE_BONUS] = 0f;
        scoreCategories[REGULAR_BONUS] = 0f;
        scoreCategories[SPECIAL_BONUS] = 0f;
        scoreCategories[CASH_BONUS] = 0f ;
        scoreCategories[SKILL_TOTAL] = 0f;
    }
}
