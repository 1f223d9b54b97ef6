/*
 * Drives the home screen, which has four content tabs: 0 home, 1 themes, 2 balls and 3 settings.
 * ChangeContentTo switches between them by cross-fading two background images and sliding the tabs
 * with iTween. While a slide runs, onTransition makes the tab methods return early. Other methods
 * open overlays such as tips, the daily gift and the leaderboard, or start gameplay for the
 * current song. Awake publishes the component through the static instance so other scripts can
 * reach it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HomeManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake. MessagePopup checks it for null to tell whether the home scene is loaded.
	/// </summary>
	public static HomeManager instance;

	public GameObject homeContainer;
	public GameObject songList;
	public BallList ballList;
	public GameObject styleList;
	public GameObject settings;
	public Tips tips;
	public DailyGift dailyGift;
	public AdsPurchase adsPurchase;
	public GameObject languageSelection;
	public MessagePopup messagePopup;

	public Image bg1;
	public Image bg2;
	public Text songName;

	public Sprite bgHome;
	public Sprite bgDefault;
	public Sprite bgBallList;
	public Sprite bgSettingTips;

	public GroundMusic groundMusic;

	public GameObject[] bottomButtons;
	public Sprite[] bgs;
	public GameObject[] contentTabs;

	/// <summary>
	/// Index of the tab now shown, used for bottomButtons, bgs and contentTabs alike, with the
	/// numbers the Show methods pass.
	/// </summary>
	private int activeId;
	/// <summary>
	/// Set from the start of a slide until its 0.3 s wait ends, so two slides cannot overlap.
	/// </summary>
	private bool onTransition;
	public Image disk;
	public Image diskMain;
	public GameObject overlay;

	void Awake(){
		instance = this;
	}

	void Start(){
		ShowHome ();
	}

	public void ShowHome_Click(){
		if (onTransition)
			return;
		SoundManager.instance.PlayGameButton ();
		ShowHome ();
	}

	/// <summary>
	/// Refreshes the song name and disk on every call and hides tips before switching to tab 0.
	/// </summary>
	public void ShowHome(){
		if (onTransition)
			return;
		TopBar.instance.ToggleDiamond (true);
		Item songData = CoreData.instance.GetCurrentSong ();
		songName.text = songData.name;
		diskMain.sprite = Util.GetThemeDisk ();
		tips.gameObject.SetActive (false);
		StartCoroutine (ChangeContentTo (0));
		dailyGift.Prepare ();
	}

	public void ShowBallList(){
		if (onTransition)
			return;
		SoundManager.instance.PlayGameButton ();
		TopBar.instance.ToggleDiamond (true);
		StartCoroutine (ChangeContentTo (2));
	}

	public void ShowThemeList(){
		if (onTransition)
			return;
		SoundManager.instance.PlayGameButton ();
		TopBar.instance.ToggleDiamond (true);
		StartCoroutine (ChangeContentTo (1));
	}

	public void ShowSettings(){
		if (onTransition)
			return;
		SoundManager.instance.PlayGameButton ();
		AnalysticHelper.ButtonClick (FIRE_EVENT.Button_Settings);
		StartCoroutine (ChangeContentTo (3));
	}

	/// <summary>
	/// Unlike the tab methods, this ignores onTransition and hides the whole homeContainer instead
	/// of switching tabs.
	/// </summary>
	public void ShowTips(int style){
		SoundManager.instance.PlayGameButton ();
		tips.gameObject.SetActive (true);
		homeContainer.SetActive (false);
		tips.SetStyle (style);

		if (style == 1) {//First time played
			TopBar.instance.diamondContainer.SetActive(false);
		}

		AnalysticHelper.ButtonClick (FIRE_EVENT.Button_Tips);
	}

	public void ShowDailyGift(){
		SoundManager.instance.PlayGameButton ();
		dailyGift.gameObject.SetActive (true);
		dailyGift.Prepare ();
		AnalysticHelper.ButtonClick (FIRE_EVENT.Button_DailyReward);
	}

	/// <summary>
	/// Adds up the best score of every key in songList, stores the sum under "Total" and opens that
	/// board with it.
	/// </summary>
	public void ShowLeaderBoard(){
		SoundManager.instance.PlayGameButton ();
		int total = 0;
		if (total == 0) {
			foreach (string songPath in RemoteFilesData.instance.songList.Keys) {
				total += CoreData.GetBestScore (songPath);
			}
			CoreData.SetBestScore (total, "Total");
		}
		LeaderBoardUI.instance.ShowBoard ("Total", total);
	}

	public void Play(){
		Util.GoToGamePlay (CoreData.instance.GetCurrentSong ().path);
		groundMusic.StopMusic (false);
	}

	IEnumerator ChangeContentTo(int index){
		if (index != activeId) {
			onTransition = true;

			Image fadeInBg;
			Image fadeOutBg;
			// The background that is showing fades out and the hidden one fades in with the new
			// sprite, so the two images swap roles on every switch.
			if (bg1.transform.gameObject.activeSelf) {
				fadeInBg = bg2;
				fadeOutBg = bg1;
			} else {
				fadeInBg = bg1;
				fadeOutBg = bg2;
			}
			
			fadeInBg.transform.gameObject.SetActive (true);
			fadeInBg.sprite = bgs [index];

			// Starts the new image at alpha 0, so CrossFadeAlpha fades in from transparent and not
			// from a leftover alpha.
			fadeInBg.canvasRenderer.SetAlpha (0);
			fadeInBg.CrossFadeAlpha (1, .3f, false);
			fadeOutBg.CrossFadeAlpha (0, .3f, false);
			
			// Child 0 of a bottom button marks it as selected; it moves from the old index to the
			// new one.
			bottomButtons [activeId].transform.GetChild (0).gameObject.SetActive (false);
			bottomButtons [index].transform.GetChild (0).gameObject.SetActive (true);

			// Going to a higher index slides the old tab out to x -8 and brings the new one in
			// from +8. For example, 0 to 3 moves left and 3 to 1 moves right.
			if (index > activeId) {
				iTween.MoveTo (contentTabs [activeId], iTween.Hash ("x", -8f, "time", .3f, "delay", 0f, "easetype", "easeOutExpo"));
				contentTabs [index].transform.position = Vector3.right * 8;
			} else {
				iTween.MoveTo (contentTabs [activeId], iTween.Hash ("x", 8f, "time", .3f, "delay", 0f, "easetype", "easeOutExpo"));
				contentTabs [index].transform.position = Vector3.right * -8;
			}

			contentTabs [index].SetActive (true);
			iTween.MoveTo (contentTabs [index], iTween.Hash ("x", 0, "time", .3f, "delay", 0f, "easetype", "easeOutExpo"));

			// The settings tab pushes the top bar to x -3, and leaving settings brings it back to
			// 0.
			if (index == 3) {
				iTween.MoveTo (TopBar.instance.gameObject, iTween.Hash ("x", -3f, "time", .2f, "delay", 0f));
			}
			if (activeId == 3) {
				iTween.MoveTo (TopBar.instance.gameObject, iTween.Hash ("x", 0, "time", .2f, "delay", 0f, "easetype", "easeOutExpo"));
			}

			// Waits as long as the slide lasts before hiding the old tab and background, so they
			// stay visible while they animate out.
			yield return new WaitForSeconds (.3f);

			contentTabs [activeId].SetActive (false);
			fadeOutBg.transform.gameObject.SetActive(false);

			activeId = index;
			onTransition = false;
		} else {
			// For the same index nothing animates and onTransition is never set. The tab is only
			// made active, which is how the first ShowHome from Start shows tab 0.
			contentTabs[activeId].SetActive (true);
		}
	}
}
