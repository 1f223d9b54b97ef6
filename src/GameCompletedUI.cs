/*
 * Drives the end-of-song results panel. When shown with effect set, OnEnable captures the final
 * score and saved best, suggests a next song and sets its unlock controls, starts MakeStarEffect
 * and fills the rank. Update then counts both score texts up from zero. MakeStarEffect saves a
 * higher star count and pays StarBonus diamonds only for stars beyond the old best. Share clears
 * effect while it moves the panel into shareScene for a screenshot, so the enable and disable
 * handlers skip their work until delayedShare puts it back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameCompletedUI : MonoBehaviour
{
    public Button menuButton;
    public Text scoreText;
    public Text bestScoreText;
    public Text rankText;
    public Text songName;
    public Button replayButton;
    public Button shareButton;
    public GameObject unlockSong;
    public GameObject unlockSongPlay;
    public GameObject unlockVideo;
    public GameObject unlockPurchase;
    public Text unlockSongName;
    public Text unlockSongAuthor;
    public Text unlockSongPrice;
    public Text unlockSongDesc;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject starExplo;
    public GameObject shareScene;
    private Item nextSong;
    private int score;
    private int highestScore;
    private float scoreUpdate;
    private float highestScoreUpdate;
    private string beststring;

    /// <summary>
    /// While false, OnEnable and OnDisable do nothing. Only Share clears it and only delayedShare
    /// sets it again.
    /// </summary>
    private bool effect = true;

    void OnEnable()
    {
        if (effect)
        {
            TopBar.instance.ToggleScore(false);
            SoundManager.instance.PlayGameCompleted();
            // score and highestScore are the targets Update counts toward. Zeroing both counters
            // restarts the count-up on every showing.
            score = GameController.controller.score;
            highestScore = CoreData.GetBestScore();
            highestScoreUpdate = 0f;
            scoreUpdate = 0f;
            Item song = CoreData.instance.GetCurrentSong();
            songName.text = song.name;
            unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("NEW_SONG_CAN_UNLOCK");
            int diamonds = CoreData.instance.GetDiamonds();
            // Picks the first song in dictionary order that is affordable when locked, or that is
            // video-unlockable. The last round's pick is cleared first.
            nextSong = null;
            foreach (Item i in RemoteFilesData.instance.songList.Values)
            {
                SONGTYPE type = Configuration.GetSongType(i.path, i.type);
                if ((type == SONGTYPE.LOCK && i.diamonds <= diamonds) || type == SONGTYPE.VIDEO)
                {
                    nextSong = i;
                    break;
                }
            }

            // Otherwise the suggestion is the song, other than the one just played, with the
            // fewest best stars. Starting lowestStars at 4 lets a 3-star song qualify, and ties
            // keep the first found, so stars A 3, B 1, C 1 pick B.
            if(nextSong == null)
            {
                string lowestPath = null;
                int lowestStars = 4;
                foreach (string path in RemoteFilesData.instance.songList.Keys)
                {
                    if (path != song.path && CoreData.GetBestStars(path) < lowestStars)
                    {
                        lowestStars = CoreData.GetBestStars(path);
                        lowestPath = path;
                    }
                }
                nextSong = RemoteFilesData.instance.songList[lowestPath];
            }

            if (nextSong != null)
            {
                unlockSong.SetActive(true);
                unlockSongName.text = nextSong.name;

                SONGTYPE type = Configuration.GetSongType(nextSong.path, nextSong.type);

                if (type == SONGTYPE.VIDEO)
                {
                    unlockSongPlay.SetActive(false);
                    unlockSongPrice.transform.parent.gameObject.SetActive(false);
                    unlockVideo.SetActive(true);
                    unlockPurchase.SetActive(false);
                }
                else if (type == SONGTYPE.LOCK)
                {
                    unlockSongPrice.text = nextSong.diamonds.ToString();
                    unlockSongPlay.SetActive(false);
                    unlockSongPrice.transform.parent.gameObject.SetActive(true);
                    unlockVideo.SetActive(false);
                    unlockPurchase.SetActive(true);
                }
                else
                {
                    // Any other type is already playable, so play is offered and the text asks the
                    // player to improve on it.
                    unlockSongPlay.SetActive(true);
                    unlockSongPrice.transform.parent.gameObject.SetActive(false);
                    unlockVideo.SetActive(false);
                    unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_NEED_IMPROVE");
                }
            }
            else
            {
                unlockSong.SetActive(false);
            }

            StartCoroutine(MakeStarEffect());
            beststring = LocalizationManager.instance.GetLocalizedValue("BEST_X");

            long rank = 0;
            // Rank is fetched only when a user is signed in and friends have loaded. Zero or less
            // is shown as --.
            if (CoreUser.instance.user != null && CoreUser.instance.loadedFriend)
            {
                rank = CoreUser.instance.user.GetMyRank(Util.SongToBoardId(song.path));
            }
            rankText.text = rank > 0 ? rank.ToString() : "--";
        }
    }

    void OnDisable()
    {
        if (effect)
        {
            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(false);
        }
    }

    public void Rank_Click()
    {
        string path = CoreData.instance.GetCurrentSong().path;
        SoundManager.instance.PlayGameButton();
        // Places the LeaderBoard prefab beside this panel under the same parent, set to the
        // current song's board and best score.
        GameObject boardPrefab = Resources.Load<GameObject>("LeaderBoard");
        GameObject obj = Instantiate(boardPrefab, transform.parent);
        obj.GetComponent<BoardManager>().SetupBoard(Util.SongToBoardId(path), CoreData.GetBestScore(path));
    }

    void Update()
    {
        // Each counter grows by deltaTime times its target, so it arrives in about one second
        // whatever the size. A score of 600 at 60 fps rises 10 per frame for 60 frames, and then
        // the exact value is shown.
        if (highestScoreUpdate < highestScore)
        {
            highestScoreUpdate += Time.deltaTime * highestScore;
            bestScoreText.text = beststring.Replace("{0}", Mathf.Round(highestScoreUpdate).ToString());
        }
        else
        {
            bestScoreText.text = beststring.Replace("{0}", highestScore.ToString());
        }

        if (scoreUpdate < score)
        {
            scoreUpdate += Time.deltaTime * score;
            scoreText.text = Mathf.Round(scoreUpdate).ToString();
        }
        else
        {
            scoreText.text = score.ToString();
        }

    }

    IEnumerator MakeStarEffect()
    {
        yield return new WaitForSeconds(0.5f);
        int stars = GameController.controller.stars;
        // Read before the new best is saved, so the bonus checks below compare against the
        // previous record.
        int oldstars = CoreData.GetBestStars();
        
        AnalysticHelper.Song(CoreData.instance.GetCurrentSong().name, FIRE_EVENT.Finish, stars, Ball.b.ph.endlessMode);
        
        if (oldstars < stars)
            CoreData.SetBestStars(stars);

        Vector3 scale = new Vector3(1.0f, 1.0f, 0.0f);
        // Stars appear one after another. Each scales by 13 times the curve value as px falls from
        // 1 to 0 at 3 per second, about a third of a second. It then settles at scale, shakes and
        // plays a sound.
        if(stars >= 1)
        {
            star1.SetActive(true);
            float px = 1f;
            while (px > 0f)
            {
                star1.transform.localScale = Configuration.instance.defaultCurve.Evaluate(px) * 13 * scale;
                px -= Time.deltaTime * 3;
                yield return null;
            }
            star1.transform.localScale = scale;
            MakeCameraEffect();
            SoundManager.instance.PlayStar();
            // Bonus is paid only for stars above the old best. With oldstars 1 and stars 3, stars
            // two and three each pay StarBonus.
            if(oldstars < 1)
                TopBar.instance.UpdateDiamond(RemoteVariables.StarBonus);
        }

        if (stars >= 2)
        {
            star2.SetActive(true);
            float px = 1f;
            while (px > 0f)
            {
                star2.transform.localScale = Configuration.instance.defaultCurve.Evaluate(px) * 13 * scale;
                px -= Time.deltaTime * 3;
                yield return null;
            }
            star2.transform.localScale = scale;
            MakeCameraEffect();
            SoundManager.instance.PlayStar();
            if (oldstars < 2)
                TopBar.instance.UpdateDiamond(RemoteVariables.StarBonus);
        }

        if (stars >= 3)
        {
            star3.SetActive(true);
            float px = 1f;
            while (px > 0f)
            {
                star3.transform.localScale = Configuration.instance.defaultCurve.Evaluate(px) * 13 * scale;
                px -= Time.deltaTime * 3;
                yield return null;
            }
            star3.transform.localScale = scale;
            MakeCameraEffect();
            SoundManager.instance.PlayStar();
            if (oldstars < 3)
                TopBar.instance.UpdateDiamond(RemoteVariables.StarBonus);
        }
    }

    void MakeCameraEffect()
    {
        // Shakes this panel's own object, not a camera, by 2 units on x and y for 0.1 seconds.
        Vector3 cameraStrength = new Vector3(2f, 2f, .0f);
        iTween.ShakePosition(gameObject, cameraStrength, .1f);
    }

    public void UnlockNextSong()
    {
        if (nextSong != null)
        {
            SONGTYPE type = Configuration.GetSongType(nextSong.path, nextSong.type);

            // Video songs go through the UNLOCKSONG reward ad, after which UnlockedVideo updates
            // the panel. Every other type takes the diamond check.
            if (type == SONGTYPE.VIDEO)
            {
                SoundManager.instance.PlayGameButton();
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG);
            }
            else
            {
                if (CoreData.instance.GetDiamonds() >= nextSong.diamonds)
                {
                    TopBar.instance.UpdateDiamond(-nextSong.diamonds);
                    // This path writes the OPEN type under the song's path in PlayerPrefs
                    // directly, while the video path uses Configuration.SetOpenSong.
                    PlayerPrefs.SetString(nextSong.path, SONGTYPE.OPEN.ToString());
                    unlockSongPlay.SetActive(true);
                    unlockSongPrice.transform.parent.gameObject.SetActive(false);
                    unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
                }
                else
                {
                    Util.ShowPopUp("NeedDiamonds");
                }
            }
        }

    }

    public void UnlockedVideo()
    {
        if(nextSong != null)
        {
            string path = nextSong.path;
            Configuration.SetOpenSong(path);
            unlockVideo.SetActive(false);
            unlockSongPlay.SetActive(true);
            unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
        }
    }

    public void PlayNextSong()
    {
        SoundManager.instance.PlayGameButton();
        // Saves the suggestion as the current song before loading gameplay for it.
        CoreData.SetCurrentSong(nextSong.path);
        Util.GoToGamePlay(nextSong.path);
    }

    public void Replay()
    {
        SoundManager.instance.PlayGameButton();
        // The run is reset before the panel hides.
        GameController.controller.GamePrepare();
        gameObject.SetActive(false);
        AnalysticHelper.ButtonClick(FIRE_EVENT.Button_Replay);
    }

    public void Back()
    {
        SoundManager.instance.PlayGameButton();
        SceneFader.instance.FadeTo("Home");
        AnalysticHelper.ButtonClick(FIRE_EVENT.Button_Menu);
    }

    public void Share()
    {
        // Sharing waits until the score counter has finished, so the image shows the final score.
        // The analytics event is logged either way.
        if (scoreUpdate >= score)
        {
            effect = false;
            SoundManager.instance.PlayGameButton();
            string screenshotFilename = "screenshot.png";
            string imagePath = Application.persistentDataPath + "/" + screenshotFilename;
            // Moves, shifts and shrinks the panel to 0.75 inside shareScene for the picture.
            // delayedShare undoes each change.
            transform.SetParent(shareScene.transform, false);
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, -50f);
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, -200f);
            transform.localScale = new Vector3(.75f, .75f, 1f);
            shareScene.SetActive(true);

            // The capture is taken at the end of the frame, and delayedShare waits a second before
            // using the file.
            ScreenCapture.CaptureScreenshot(screenshotFilename);
            StartCoroutine(delayedShare(imagePath, string.Empty));
        }
        AnalysticHelper.ButtonClick(FIRE_EVENT.Button_Share);
    }

    IEnumerator delayedShare(string screenShotPath, string text)
    {
        yield return new WaitForSeconds(1);
        // Restores parent, offsets and scale, then hides shareScene and sets effect again before
        // handing the image to the share call.
        transform.SetParent(shareScene.transform.parent, false);
        transform.SetSiblingIndex(6);
        var rectTransform = GetComponent<RectTransform>();
        rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, 0);
        rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, 0);
        transform.localScale = Vector3.one;
        shareScene.SetActive(false);
        effect = true;
        NativeShare.Share(text, screenShotPath, string.Empty, string.Empty, "image/png", true, string.Empty);
        // If the screenshot file is missing, its path is shown in a message.
        if (!System.IO.File.Exists(screenShotPath))
        {
            Util.ShowMessage("Can't save: " + screenShotPath);
        }
    }
}
