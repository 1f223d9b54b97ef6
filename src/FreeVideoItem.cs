/*
 * One offer row in the free-video popup. SetValues fills in the offer type, ids, background and
 * localized title. Button_Click records the row's index with the popup, then either requests a
 * rewarded ad or, once the Play child is active, applies the unlocked item and starts gameplay.
 * Completed runs after the ad rewards the player: it grants diamonds, or it reveals Play and
 * unlocks the ball, theme or song.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeVideoItem : MonoBehaviour
{
    public Text title;
    public Text text;
    public Image bg;
    public FREEVIDEO_TYPE type = FREEVIDEO_TYPE.DIAMOND;
    string idString;
    int idInt;
    int index;

    void Awake()
    {
        // Runs with the serialized type before SetValues, so it only labels the template's own
        // default diamond text.
        if (type == FREEVIDEO_TYPE.DIAMOND)
        {
            text.text = LocalizationManager.instance.GetLocalizedValue("GET_FREE_X_DIAMONDS");
        }
    }

    public void SetValues(FREEVIDEO_TYPE type, Sprite bg, string idString, int idInt, int index)
    {
        this.type = type;
        this.bg.sprite = bg;
        this.idString = idString;
        this.idInt = idInt;
        this.index = index;
        text.text = LocalizationManager.instance.GetLocalizedValue("FREE");
        if (this.type == FREEVIDEO_TYPE.DIAMOND)
        {
            title.text = LocalizationManager.instance.GetLocalizedValue("X_DIAMONDS");
        }
        else
        if (this.type == FREEVIDEO_TYPE.BALL)
        {
            // Ball id 6 is titled blue; any other ball id is titled black.
            if (idInt == 6)
                title.text = LocalizationManager.instance.GetLocalizedValue("BLUE_BALL");
            else
                title.text = LocalizationManager.instance.GetLocalizedValue("BLACK_BALL");
        } 
        else
            if (this.type == FREEVIDEO_TYPE.THEME)
        {
            title.text = LocalizationManager.instance.GetLocalizedValue("THEME2_NAME") + " " + LocalizationManager.instance.GetLocalizedValue("THEME");
        }
        else
        {
            // Song rows show the song's name from the remote list, keyed by path.
            title.text = RemoteFilesData.instance.songList[idString].name;
        }
    }

    public void Button_Click()
    {
        if (FreeVideo.instance!=null)
        {
            // Tells the popup which row an ad reward belongs to.
            FreeVideo.instance.currentIndex = index;
        }
        SoundManager.instance.PlayGameButton();
        // The active Play child marks the offer as already earned, so a second click uses it
        // instead of showing another ad.
        bool completed = transform.Find("Play").gameObject.activeSelf;
        switch (type)
        {
            case FREEVIDEO_TYPE.DIAMOND:
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.GETDIAMOND);
                break;
            case FREEVIDEO_TYPE.BALL:
                if (!completed)
                    AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL);
                else
                {
                    CoreData.SetSelectedBall(idInt);
                    Util.GoToGamePlay(CoreData.instance.GetCurrentSong().path);
                }
                break;
            case FREEVIDEO_TYPE.THEME:
                if (!completed)
                    AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKTHEME);
                else
                {
                    CoreData.SetSelectedTheme(idInt);
                    Util.GoToGamePlay(CoreData.instance.GetCurrentSong().path);
                }
                break;
            case FREEVIDEO_TYPE.SONG:
                if(!completed)
                    AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG);
                else
                {
                    CoreData.SetCurrentSong(idString);
                    Util.GoToGamePlay(idString);
                    if (HomeManager.instance != null)
                        HomeManager.instance.groundMusic.StopMusic(false);
                }
                break;
        }
    }

    public void Completed()
    {
        switch (type)
        {
            case FREEVIDEO_TYPE.DIAMOND:
                // Diamonds are never marked completed, so this offer can be repeated.
                TopBar.instance.UpdateDiamond(20);
                break;
            case FREEVIDEO_TYPE.BALL:
                transform.Find("Play").gameObject.SetActive(true);
                CoreData.SetOpenBall(idInt);
                break;
            case FREEVIDEO_TYPE.THEME:
                transform.Find("Play").gameObject.SetActive(true);
                CoreData.SetOpenTheme(idInt);
                break;
            case FREEVIDEO_TYPE.SONG:
                transform.Find("Play").gameObject.SetActive(true);
                // Songs are opened through SongList when it is present; otherwise only the stored
                // open flag is set.
                if (SongList.instance!=null)
                {
                    SongList.instance.OpenSongByID(idString);
                }
                else
                {
                    Configuration.SetOpenSong(idString);
                }
                break;
        }
    }
}
