/*
 * Shows a five-second offer to continue after a lost run. OnEnable restarts the countdown
 * coroutine, which is kept in ie so either button can stop it. It also sets the prompt to the
 * points still needed to beat the best score, or to a plain continue line. The continue button
 * asks for the CONTINUE reward ad. The cancel button, or the countdown reaching zero, runs Cancel,
 * which opens the game-over panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

public class ContinueUI : MonoBehaviour {

    public Button continueButton;
    public Button cancelButton;
    public Text countDownText;
    public IEnumerator ie;
    public Text continueText;
    public GameObject[] countDownParts;

    // Use this for initialization
    void Start () {
        cancelButton.onClick.AddListener(() =>
        {
            Cancel();
        });
        continueButton.onClick.AddListener(() =>
        {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.CONTINUE);
            if (ie != null)
                StopCoroutine(ie);
        });
    }

    void OnEnable()
    {
        if (ie != null)
            StopCoroutine(ie);
        ie = CountDown(5);
        StartCoroutine(ie);

        int highestScore = CoreData.GetBestScore();

        if (highestScore > GameController.controller.score)
        {
            // With best 120 and score 100, the prompt shows 20 in large green rich text at the {0}
            // mark.
            int needMore = highestScore - GameController.controller.score;
            continueText.text = LocalizationManager.instance.GetLocalizedValue("NEED_MORE_SCORE").Replace("{0}", "<size=42><color='#00E031'> " + needMore + " </color></size>");
        }
        else
        {
            continueText.text = LocalizationManager.instance.GetLocalizedValue("CONTINUE_TEXT");
        }
    }

    IEnumerator CountDown(float time)
    {
        float total = time;
        countDownParts[0].SetActive(true);
        countDownParts[1].SetActive(true);
        countDownParts[2].SetActive(true);
        countDownParts[3].SetActive(false);
        do
        {
            // For time 5, 4 and 3, percent is 0, 0.2 and 0.4, so part 2 turns to 180, 108 and 36
            // degrees. At 0.6 and 0.8, part 3 appears and turns to -36 and -108.
            float percent = 1 - time / total;
            if (percent <= 0.5f)
            {
                Quaternion rotation = countDownParts[2].transform.localRotation;
                rotation.eulerAngles = new Vector3(0f, 0f, (1 - percent - 0.5f) * 360f);
                countDownParts[2].transform.localRotation = rotation;
            }
            else
            {
                countDownParts[3].SetActive(true);
                Quaternion rotation = countDownParts[3].transform.localRotation;
                rotation.eulerAngles = new Vector3(0f, 0f, (0.5f - percent) * 360f);
                countDownParts[3].transform.localRotation = rotation;
            }
            countDownText.text = time.ToString();
            time--;
            yield return new WaitForSeconds(1f);
            if (time == 0)
            {
                countDownText.text = 0.ToString();
                yield return null;
                // Cancel stops this coroutine and hides the panel, so the loop ends here.
                Cancel();
            }
        } while (time >= 0);
    }

    public void Cancel()
    {
        if (ie != null)
            StopCoroutine(ie);
        GameController.controller.replayCount = 0;
        UIController.ui.gameover.SetActive(true);
        gameObject.SetActive(false);
        AdsManager.instance.RequestInterstitialVideo();
    }
}
