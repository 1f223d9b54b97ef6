/*
 * Drives the top bar's diamond counter and score labels. UpdateDiamond plays a sound and starts a
 * coroutine that flashes a signed +N or -N label, then after 0.4 s folds the change into a pending
 * signed amount and commits it to CoreData. Update then walks the shown number toward the new
 * total by a fixed step per frame, reading the current value back from the label text. The score
 * is always written to a white and a black label together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TopBar : MonoBehaviour
{
    public Text diamiondText;
    public GameObject diamondContainer;

    public Text scoreTextWhite;
    public Text scoreTextBlack;

    public static TopBar instance;

    /// <summary>
    /// Size of the diamond change still to show on the label; updateSign holds its direction.
    /// </summary>
    private int updateAmount;
    /// <summary>
    /// Amount added to the label each frame; the last step shrinks to whatever remains.
    /// </summary>
    private int updateAmountFrame;

    public Text diamondPlusText;
    public Animation diamondPlusAnim;
    public Animation scorePlusAnim;
    public Animation highScoreAnim;

    public GameObject freeIcon;

    private int updateSign = 1;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        diamiondText.text = CoreData.instance.GetDiamonds().ToString();
    }

    // Update is called once per frame
    void Update()
    {
        if (updateAmount > 0)
        {
            // With 10 left and a step of 4 the label moves +4, +4, then +2 and stops.
            if (updateAmount - updateAmountFrame > 0)
            {
                updateAmount -= updateAmountFrame;
            }
            else
            {
                updateAmountFrame = updateAmount;
                updateAmount = 0;
            }

            // Works only while the label holds a plain integer, as Start sets it.
            diamiondText.text = (int.Parse(diamiondText.text) + updateSign * updateAmountFrame).ToString();
        }
    }

    public void UpdateDiamond(int change)
    {
        // A gain of exactly 1 plays no sound; zero and negative changes play the buy sound.
        if (change > 0)
        {
            if (change > 1)
            {
                SoundManager.instance.PlayCoins();
            }
        }
        else
        {
            SoundManager.instance.PlayBuy();
        }

        StartCoroutine(PlayTextEffect(change));
    }


    private IEnumerator PlayTextEffect(int amount)
    {
        string updateString;

        if (amount > 0)
        {
            updateString = "+" + amount.ToString();
        }
        else
        {
            updateString = "-" + Mathf.Abs(amount).ToString();
        }

        diamondPlusText.text = updateString;

        if (diamondPlusText.transform.gameObject.activeSelf)
        {
            diamondPlusAnim.Play();
        }
        else
        {
            diamondPlusAnim.Play();
            diamondPlusText.transform.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(.4f);
        diamondPlusText.transform.gameObject.SetActive(false);

        // The change still to count, signed, plus this one, so a gain and a loss that overlap
        // net out.
        int pending = updateSign * updateAmount + amount;
        if (pending < 0)
        {
            updateSign = -1;
        }
        else
        {
            updateSign = 1;
        }

        // pending times its own sign is always non-negative, so updateAmount stays a magnitude.
        updateAmount = updateSign * pending;

        // About four times the pending amount per second of this frame's time: 100 pending at 0.02
        // s gives (int)2 * 4 = 8 per frame, and small totals round to 0 and fall back to 1.
        updateAmountFrame = (int)(Time.deltaTime * updateAmount) * 4;

        if (updateAmountFrame == 0)
        {
            updateAmountFrame = 1;
        }

        // The stored balance changes only here, after the flash, while the on-screen count catches
        // up over the following frames.
        CoreData.instance.IncreaseDiamonds(amount);
    }

    public void UpdateScore(int score)
    {
        scoreTextWhite.text = score.ToString();
        scoreTextBlack.text = score.ToString();
        scorePlusAnim.Play();
    }

    public void ToggleDiamond(bool enable)
    {
        diamondContainer.SetActive(enable);
    }

    public void ToggleScore(bool enable)
    {
        scoreTextBlack.transform.parent.gameObject.SetActive(enable);
        // The free icon takes the score's place whenever the score is hidden.
        freeIcon.SetActive(!enable);
    }

    public void GamePrepare()
    {
        ToggleScore(true);
        // Shows the controller's current score without playing the score animation.
        scoreTextWhite.text = GameController.controller.score.ToString();
        scoreTextBlack.text = GameController.controller.score.ToString();
    }

    public void ShowShop()
    {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("Shop");
        AnalysticHelper.ButtonClick(FIRE_EVENT.Button_Shop);
    }

    public void ShowFreeVideo()
    {
        SoundManager.instance.PlayGameButton();
        AnalysticHelper.ButtonClick(FIRE_EVENT.Button_FreeVideo);
        FreeVideo.ShowPopUp();
    }
}
