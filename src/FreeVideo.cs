/*
 * Popup listing rewarded-video offers. BuildList clones a template button for each offer: diamonds
 * always, one theme and two balls when not yet owned, then every locked song, each placed 100
 * units below the last. Each item knows its index in buttonList. Clicking an item stores that
 * index in currentIndex, and when an ad finishes CompletedVideoAds forwards the reward to that
 * item. OnEnable slides the panel in from y 820, and Close slides it out and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FreeVideo : PopupUI
{
    public Sprite ball1Sprite;
    public Sprite ball2Sprite;
    public Sprite diamondSprite;
    public Sprite themeSprite;
    public Sprite musicSprite;
    public GameObject button;
    /// <summary>
    /// Fixed ids for the free theme and balls; FreeVideoItem names ball 6 as blue and any other
    /// ball as black.
    /// </summary>
    int freeTheme = 1;
    int freeBall1 = 6;
    int freeBall2 = 7;
    public int currentIndex = -1;
    float positionY;

    List<GameObject> buttonList;

    public static FreeVideo instance;

    // Start is called before the first frame update
    void Start()
    {
        // The static handle lets items and ad callbacks reach the open popup.
        instance = this;
        buttonList = new List<GameObject>();
        BuildList();
    }

    public void BuildList()
    {
        // The layout offset restarts at zero, but buttonList is not cleared here.
        positionY = 0;
        //add button to get diamond
        AddButton(FREEVIDEO_TYPE.DIAMOND, diamondSprite, null, 0);
        // free theme 
        if (!CoreData.IsOpenTheme(freeTheme))
        {
            AddButton(FREEVIDEO_TYPE.THEME, themeSprite, null, freeTheme);
        }
        //free ball
        if (!CoreData.IsOpenBall(freeBall1))
        {
            AddButton(FREEVIDEO_TYPE.BALL, ball1Sprite, null, freeBall1);
        }
        if (!CoreData.IsOpenBall(freeBall2))
        {
            AddButton(FREEVIDEO_TYPE.BALL, ball2Sprite, null, freeBall2);
        }
        //free song
        foreach (var it in RemoteFilesData.instance.songList.Values)
        {
            SONGTYPE songType = Configuration.GetSongType(it.path, it.type);
            if (songType == SONGTYPE.LOCK)
            {
                AddButton(FREEVIDEO_TYPE.SONG, musicSprite, it.path, 0);
            }
        }
    }

    void AddButton(FREEVIDEO_TYPE type, Sprite bg, string idString, int idInt)
    {
        GameObject go = Instantiate(button);
        go.SetActive(true);
        // The index passed is the list count before adding, which matches this button's position
        // in buttonList.
        go.GetComponent<FreeVideoItem>().SetValues(type, bg, idString, idInt, buttonList.Count);
        go.transform.SetParent(button.transform.parent, false);
        // Each button sits positionY below the template; for example, the third button is 200
        // units lower.
        go.transform.localPosition += Vector3.down * positionY;
        buttonList.Add(go);
        positionY += 100;
    }

    public static void ShowPopUp()
    {
        Util.ShowPopUp("FreeVideo");
    }

    void OnEnable()
    {
        Vector3 p = gameObject.transform.localPosition;
        p.y = 820;
        gameObject.transform.localPosition = p;
        // Slides in from y 820 to 0 in local space over 0.3 seconds.
        iTween.MoveTo(gameObject, iTween.Hash("y", 0, "time", 0.3f, "delay", 0f, "easetype", "easeOutExpo", "islocal", true));
    }
    public void Close()
    {
        SoundManager.instance.PlayGameButton();
        StartCoroutine(HidePopup());
    }

    IEnumerator HidePopup()
    {
        iTween.MoveTo(gameObject, iTween.Hash("y", 820, "time", 0.3f, "delay", 0f, "easetype", "easeInExpo", "islocal", true));
        // Waits slightly longer than the 0.3 second tween before destroying, so the slide finishes
        // first.
        yield return new WaitForSeconds(0.31f);
        Destroy(gameObject);
    }
    
    public void CompletedVideoAds()
    {
        // Relies on currentIndex having been set by FreeVideoItem.Button_Click before the ad ran.
        if (buttonList[currentIndex]!=null)
        {
            buttonList[currentIndex].GetComponent<FreeVideoItem>().Completed();
        }
    }
    
}
