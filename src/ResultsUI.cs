using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using InControl;

/// <summary>
/// End-of-run tally: shows bonus categories rounded up and banks the skill total, then after a
/// delay lets the player restart.
/// </summary>
public class ResultsUI : MonoBehaviour
{
    public tk2dTextMesh resultsNumbers;
    public tk2dTextMesh pressEnterContinue;
    public PlayerActions playerActions;
    float timer = 0;

    public void Start()
    {
        // Called first, so SKILL_TOTAL is filled in before it is read below.
        StateDispatcher.resultsProvider.GetSkillTotal();
        float state = Mathf.Ceil(StateDispatcher.resultsProvider.scoreCategories["statebonus"]);
        float regular = Mathf.Ceil(StateDispatcher.resultsProvider.scoreCategories["regularbonus"]);
        float cash_bonus = Mathf.Ceil(StateDispatcher.resultsProvider.scoreCategories["CASH_BONUS"]);
        float skilltotal = Mathf.Ceil(StateDispatcher.resultsProvider.scoreCategories["SKILL_TOTAL"]);
        // The blank lines keep SKILL_TOTAL aligned with its row on the layout, four rows below the
        // first three values.
        resultsNumbers.text = string.Format("{0}\n{1}\n{2}\n \n \n \n{3}", state, regular, cash_bonus, skilltotal);
        timer = Time.time;
        playerActions = PlayerActions.CreateWithDefaultBindings();
    }

    public void Update()
    {
        if(Time.time - timer > 2.3f)
        {
            pressEnterContinue.gameObject.SetActive(true);
            
            if (playerActions.Jump.WasPressed || playerActions.Fire.WasPressed)
            {
                StateDispatcher.RestartGame();
            }
        }
    }

    public void Retry()
    {
        StateDispatcher.RestartGame();
    }
}
