/*
 * Shows the life-lost screen by animating the lives text, lowering the shown count by one after
 * 1.2 seconds and then revealing a continue button. It may also show an ad. An Accept or Pause
 * press resumes play through StateDispatcher.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.Advertisements;

public class LifeLossRoot : MonoBehaviour 
{
    public tk2dTextMesh livesLeft;
    public float timeout = 50f;
    public float timer = 0f;
    public ButtonAdapter continueButton;
    public TitleScreenKeyActions titleScreenKeyActions;

    void Start()
    {
        titleScreenKeyActions = TitleScreenKeyActions.CreateWithDefaultBindings();
        float randomAd = Random.Range(0f, 1f);

        continueButton.gameObject.SetActive(false);

        ContinueGame();

        // Shows the current lives value first. WaitDelay later overwrites it with one less, so 3
        // lives reads "Lives x 3" and then "Lives x 2".
        livesLeft.text = "Lives x " + StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue("lives");

        float adRoll = Random.Range(0f, 1f);
        // Values above 0.1 give about a 90% chance of trying an ad, shown only if one is ready.
        if (adRoll > 0.1f) 
        {
            Debug.Log ("Show Ad");
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
            }
        }
    }

    void Update()
    {
        // Accept or Pause resumes on its own, so play can resume before the continue button has
        // appeared.
        if( (continueButton.gameObject.activeInHierarchy &&  titleScreenKeyActions.Pause.WasPressed ) || titleScreenKeyActions.Accept.WasPressed || titleScreenKeyActions.Pause.WasPressed)
            Resume();

    }

    public void ContinueGame()
    {
        StartCoroutine (WaitDelay ());
    }

    public void Resume()
    {
        StateDispatcher.gameModeProvider.ReturnToPlay();
    }

    IEnumerator WaitDelay()
    {
        Sequence tweenScaleSequence = DOTween.Sequence();
        tweenScaleSequence.Append( livesLeft.transform.DOScale( 0.6f, 0.3f ) );
        tweenScaleSequence.Append( livesLeft.transform.DOScale( 1f, 0.2f ) );

        yield return new WaitForSeconds (1.2f);

        livesLeft.text = "Lives x " + (StateDispatcher.playerUpgradeProvider.attributeProvider.GetRuntimeValue("lives") - 1);

        // With the default timer of 0, the button appears right after the count drops.
        yield return new WaitForSeconds (timer);
        continueButton.gameObject.SetActive(true);
    }
}
