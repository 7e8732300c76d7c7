/*
 * Runs the game-over screen by reading the run's totals from a HighScoreManager found in the scene
 * and writing them into the text meshes. ShowScores hides the detail fields and starts two
 * coroutines that run side by side: one counts the final score up each frame, and one reveals a
 * field every 0.4 seconds. Start may also show an ad. Update sends Accept to a restart and Back to
 * the title screen, both through StateDispatcher.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Advertisements;

public class GameOverRoot : MonoBehaviour
{
    public TitleScreenKeyActions titleScreenKeyActions;

    public tk2dTextMesh finalScore;
    public tk2dTextMesh coinNumber;
    public tk2dTextMesh enemiesNumber;

    public tk2dTextMesh powerUpNumber;
    public tk2dTextMesh clearBonusNumber;
    public tk2dTextMesh clearBonusLabel;
    public tk2dTextMesh totalTime;

    public tk2dTextMesh stagesNumber;

    /// <summary>
    /// Running value shown by CounterUp. It is never reset, so it starts from the field default of
    /// 0 when the component is created.
    /// </summary>
    float counter;

    private HighScoreManager highScoreManager;

    void Start()
    {
        titleScreenKeyActions = TitleScreenKeyActions.CreateWithDefaultBindings();

        // highScoreManager must be found before ShowScores, because every total is read from it.
        highScoreManager = FindObjectOfType<HighScoreManager>();
        ShowScores();

        // Range(0f, 1f) on floats, so values above 0.3 give about a 70% chance of trying an ad.
        // Nothing is shown when no ad is ready.
        float randomAd = Random.Range (0f, 1f);

        if (randomAd > 0.3f) 
        {
            Debug.Log ("Show Ad");
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
        }
    }

	void ShowScores()
    {
        // All six detail fields are hidden first so that ShowScoreRoutine can reveal them in turn
        // after their text is set.
        coinNumber.gameObject.SetActive(false);
        enemiesNumber.gameObject.SetActive(false);
        powerUpNumber.gameObject.SetActive(false);
        clearBonusNumber.gameObject.SetActive(false);
        stagesNumber.gameObject.SetActive(false);
        totalTime.gameObject.SetActive(false);

        // "000000" pads to six digits, so a coinBonus of 42 reads "000042".
        coinNumber.text = highScoreManager.coinBonus.ToString("000000");
        enemiesNumber.text = highScoreManager.enemyToll.ToString("000000");
        powerUpNumber.text = highScoreManager.powerUpCollected.ToString("000000");
        clearBonusNumber.text = highScoreManager.beatGameBonus.ToString("000000");
        stagesNumber.text = highScoreManager.stagesCleared.ToString("000000");

        // totalTime is in seconds. For 125.7: minutes = Floor(2.095) = 2, seconds = Floor(125.7 -
        // 120) = 5, which shows "02:05".
        float minutes = Mathf.Floor(highScoreManager.totalTime / 60);
        float seconds = Mathf.Floor(highScoreManager.totalTime - minutes * 60);
        totalTime.text = minutes.ToString("00") + ":" + seconds.ToString("00");

        // Both coroutines start in the same frame, so the score counts up while the fields appear.
        StartCoroutine(CounterUp());
        StartCoroutine(ShowScoreRoutine());
    }

    IEnumerator CounterUp()
    {
        bool counting = true;
        while(counting)
        {
            // Adds 100 per frame and clamps to the final score on overshoot. For a finalScore of
            // 250 the frames show 100, 200, then 250, and the loop ends. A finalScore of 0 shows 0
            // after one frame.
            counter += 100f;
            if(counter > highScoreManager.finalScore)
            {
                counter = highScoreManager.finalScore;
                counting = false;
            }
            finalScore.text = counter.ToString("0000000");
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator ShowScoreRoutine()
    {
        // Six steps of 0.4 seconds each, so the last field (total time) appears 2.4 seconds after
        // ShowScores.
        yield return new WaitForSeconds(0.4f);
        coinNumber.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        enemiesNumber.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        powerUpNumber.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        clearBonusNumber.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        stagesNumber.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.4f);
        totalTime.gameObject.SetActive(true);
    }

    void Update()
    {
        // Accept is checked first, so if both keys are pressed in one frame the game restarts.
        if(titleScreenKeyActions.Accept.WasPressed)
        {
            TryAgain();
        }
        else if(titleScreenKeyActions.Back.WasPressed)
        {
            ToTitleScreen();
        }
    }

    public void TryAgain()
    {
        ContinueToGame();
    }

    public void ContinueToGame()
    {
        StateDispatcher.RestartGame();
    }

    public void ToTitleScreen()
    {
        // Systems are reset before the title screen is requested.
        StateDispatcher.ResetSystems();
        StateDispatcher.gameModeProvider.ReturnToTitleScreen();
    }
}
