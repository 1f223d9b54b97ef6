/*
 * Represents one row of the song list. SetSong sets its type, id and name, plus either a price or
 * stars. ItemClick then acts by type: it starts gameplay, unlocks the song through a reward video,
 * a Facebook invite or diamonds. The static diskAnimPlaying and loadingImg are shared by all rows,
 * so the preview disk state carries across rows. A subscription to CoreUser's friend-loaded event
 * fills in the rank label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongItem : MonoBehaviour {
	public string songID = string.Empty;
	public Text nameText;
	public Text bestScoreText;
	public Text priceText;

	public GameObject rankPanel;
	public GameObject star1;
	public GameObject star2;
	public GameObject star3;

	private SONGTYPE type = SONGTYPE.LOCK;
	private int price;

	public Animation diskAnim;
	/// <summary>
	/// Shared by every row: the disk animation marked as playing, or null when none is.
	/// </summary>
	public static Animation diskAnimPlaying;

	/// <summary>
	/// Loading image of the row previewed most recently, hidden when any row starts or stops a
	/// preview.
	/// </summary>
	public static GameObject loadingImg;
	void Awake(){
		if (CoreUser.instance != null) {
			Subscribe(CoreUser.instance);
			FriendLoaded();
		}
	}

	/// <summary>
	/// Only OPEN rows show a rank, and type stays LOCK until SetSong changes it. The rank is
	/// requested only once friends are loaded and a best score exists; a rank of 0 shows "--".
	/// </summary>
	void FriendLoaded(){
		if (type == SONGTYPE.OPEN) {
			long rank = 0;
			if (CoreUser.instance.loadedFriend && CoreData.GetBestScore (songID) > 0)
				rank = CoreUser.instance.user.GetMyRank (Util.SongToBoardId (songID));
			
			rankPanel.transform.Find ("Text").GetComponent<Text> ().text = rank > 0 ? rank.ToString() : "--";
		}
	}

	void OnDestroy(){
		if (CoreUser.instance != null)
			CoreUser.instance.onFriendLoaded -= handler;
	}

	#region observer methods

	CoreUser.FriendLoadedHandler handler;
	
	public void Subscribe(CoreUser coreUser){
		handler = new CoreUser.FriendLoadedHandler(FriendLoaded);
		coreUser.onFriendLoaded += handler;
	}
	#endregion

	public void OnEnable () {
		if (diskAnimPlaying != null) {
			diskAnimPlaying.Play ();
		} else if(songID == CoreData.instance.GetCurrentSong ().path){//Last song selected
			diskAnim.Play();
			diskAnimPlaying = diskAnim;
		}

		if (type == SONGTYPE.OPEN) {
			int best = CoreData.GetBestScore (songID);
			// The "{0}" in the localized "BEST_X" text is replaced with the best score, or with
			// "--" when it is 0.
			bestScoreText.text = LocalizationManager.instance.GetLocalizedValue ("BEST_X").Replace ("{0}", best > 0 ? best.ToString () : "--");
		}
	}

	public void ItemClick(){
		switch (type) {
		case SONGTYPE.VIDEO://Open with watch video
			SoundManager.instance.PlayGameButton();
			AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, transform);
			break;
		case SONGTYPE.OPEN://Open
			CoreData.SetCurrentSong(songID);
			Util.GoToGamePlay(songID);
			HomeManager.instance.groundMusic.StopMusic (false);
			//Go to gameplay
			break;
		case SONGTYPE.INVITE://Open with invitation
			SoundManager.instance.PlayGameButton();
			CoreUser.instance.FacebookInvite (true);
			SongList.instance.currentTransform = transform;
			break;
		default:
			// Covers LOCK rows. With 120 diamonds and a price of 100, 100 is taken and SongList
			// swaps this row for an opened one; with 80 the popup is shown.
			if (CoreData.instance.GetDiamonds () >= price) {
				TopBar.instance.UpdateDiamond(-price);
				SongList.instance.OpenSong(transform);
			} else {
				Util.ShowPopUp("NeedDiamonds");
			}
			break;
		}
	}

	public void ItemPlaySong(){
		if (loadingImg != null) {
			loadingImg.SetActive(false);
		}

		// An active "Play" child means this row is stopped, so the tap starts its preview;
		// otherwise the tap stops it.
		if (diskAnim.transform.parent.Find ("Play").gameObject.activeSelf) {
			loadingImg = diskAnim.transform.parent.Find("Disk/Loading").gameObject;
			HomeManager.instance.groundMusic.PlayMusicOnline (songID);
			diskAnim.Play ();
			diskAnim.transform.parent.Find ("Pause").gameObject.SetActive (true);
			diskAnim.transform.parent.Find ("Play").gameObject.SetActive (false);
			// Another row's spinning disk is stopped and its buttons are swapped back. A row
			// without a "Pause" child keeps its buttons as they are.
			if (diskAnimPlaying != null && diskAnimPlaying != diskAnim) {
				diskAnimPlaying.Stop ();
				if(diskAnimPlaying.transform.parent.Find ("Pause") != null){
					diskAnimPlaying.transform.parent.Find ("Pause").gameObject.SetActive (false);
					diskAnimPlaying.transform.parent.Find ("Play").gameObject.SetActive (true);
				}
			}
			diskAnimPlaying = diskAnim;
		} else {
			HomeManager.instance.groundMusic.StopMusic (true);
			diskAnim.Stop ();
			diskAnimPlaying = null;
			diskAnim.transform.parent.Find ("Pause").gameObject.SetActive (false);
			diskAnim.transform.parent.Find ("Play").gameObject.SetActive (true);
		}
	}

	public void SetSong(SONGTYPE songType, Item item){
		type = songType;
		songID = item.path;
		nameText.text = item.name;
		// LOCK rows show their price. Other rows show stars, so 2 best stars turn on star1 and
		// star2. Stars are only turned on, never off.
		if (songType == SONGTYPE.LOCK) {
			price = item.diamonds;
			priceText.text = price.ToString ();
		} else {
			int stars = CoreData.GetBestStars(songID);
			if(stars >= 1)
				star1.SetActive(true);
			if(stars >= 2)
				star2.SetActive(true);
			if(stars >= 3)
				star3.SetActive(true);
		}
	}
	public void ShowBoard(){
		SoundManager.instance.PlayGameButton ();
		LeaderBoardUI.instance.ShowBoard (Util.SongToBoardId (songID), CoreData.GetBestScore (songID));
	}
}
