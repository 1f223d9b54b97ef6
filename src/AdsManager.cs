using UnityEngine;

/// <summary>
/// Shows rewarded and interstitial videos through the ad network and hands a watched video's reward
/// to the screen that asked for it.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
    /// <summary>
    /// Diamonds for a watched GETDIAMOND video, as the free video popup's diamond item pays.
    /// </summary>
    private int videoDiamonds = 20;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void ShowRewardAds(VIDEOREWARD reward, Transform source = null)
    {
        AnalysticHelper.FireEvent(FIRE_EVENT.VideoNoneSkipable_Attempt);
        IronSource.ShowRewardedVideo(reward.ToString(),
            () => AnalysticHelper.FireEvent(FIRE_EVENT.VideoNoneSkipable_Play),
            watched =>
            {
                if (watched)
                {
                    AnalysticHelper.FireEvent(FIRE_EVENT.VideoNoneSkipable_Finish);
                    Reward(reward, source);
                }
                else if (reward == VIDEOREWARD.CONTINUE)
                {
                    UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
                }
            });
    }

    /// <summary>
    /// An open free video popup takes every reward; otherwise the reward goes by its type.
    /// </summary>
    void Reward(VIDEOREWARD reward, Transform source)
    {
        if (FreeVideo.instance != null)
        {
            FreeVideo.instance.CompletedVideoAds();
            return;
        }
        switch (reward)
        {
            case VIDEOREWARD.UNLOCKBALL:
                BallList.instance.UnlockBall();
                break;
            case VIDEOREWARD.UNLOCKTHEME:
                ThemeList.instance.UnlockTheme();
                break;
            case VIDEOREWARD.UNLOCKSONG:
                if (source != null)
                {
                    SongList.instance.OpenSong(source);
                }
                else
                {
                    UIController.ui.gameover.GetComponent<GameCompletedUI>().UnlockedVideo();
                }
                break;
            case VIDEOREWARD.CONTINUE:
                UIController.ui.continueui.SetActive(false);
                GameController.controller.GameContinue();
                break;
            case VIDEOREWARD.GETDIAMOND:
                TopBar.instance.UpdateDiamond(videoDiamonds);
                break;
        }
    }

    /// <summary>
    /// Shows an interstitial unless no-ads was bought.
    /// </summary>
    public void RequestInterstitialVideo()
    {
        if (Configuration.instance.isNoAds == 0)
        {
            AnalysticHelper.FireEvent(FIRE_EVENT.VideoSkipable_Attempt);
            IronSource.ShowInterstitial(VIDEOREWARD.SKIPABLE.ToString(),
                () => AnalysticHelper.FireEvent(FIRE_EVENT.VideoSkipable_Play),
                () => AnalysticHelper.FireEvent(FIRE_EVENT.VideoSkipable_Finish));
        }
    }
}
