/*
 * Shows a leaderboard popup with a friends tab and a global tab for one board, where "Total" is
 * the overall board and other IDs map to songs. SetupBoard picks the board, clears cached lists
 * when the board changes, and opens the friends tab. ShowLeaderBoard either draws a cached list or
 * starts a load. Friend lists arrive through CoreUser's onFriendLoaded event. The global list is
 * read from the Firebase LeaderBoards node around the user's score, and each entry is completed
 * from the Users node before InsertEntries lays out the rows. activedGlobal records the visible
 * tab, so a list that finishes loading for the other tab is not drawn.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Database;
using Firebase.Extensions;
using System.Collections;
using System.Collections.Generic;


public class BoardManager : PopupUI {


	public Sprite bgMe;
	public Sprite bgDefault;
	public Sprite avatarDefault;
	public Sprite rankBgDefault;

	public Sprite total_icon;
	public Sprite total_rank1;
	public Sprite total_rank2;
	public Sprite total_rank3;

	public Sprite song_icon;
	public Sprite song_rank1;
	public Sprite song_rank2;
	public Sprite song_rank3;

	public Text titleText;
	public Text tab1Text;
	public Text tab2Text;

	public Image boardIcon;

	public RectTransform container;
	public GameObject activeTab;

	public BoardItem boardItem;
	public BoardItem boardItemMe;

	private string boardID;
	private int myScore;
	private long myRank;

	/// <summary>
	/// Size unit of the global list. The top case keeps up to limit * 2 entries; the window case
	/// keeps limit + 1 entries at or above the user and limit entries below.
	/// </summary>
	int limit = 10;

	private float positionY;
	private int currentEntry;
	private List<UserEntry> globalList;
	private List<UserEntry> friendList;
	private List<BoardItem> boardItems = new List<BoardItem>();

	public GameObject loading;
	public GameObject facebookLogin;

	/// <summary>
	/// True while the global tab is shown; InsertEntries drops any list that belongs to the tab
	/// that is not shown.
	/// </summary>
	private bool activedGlobal = false;
	private bool isLoadingFriend = false;
	private bool isLoadingGlobal = false;

	private CoreUser.FriendLoadedHandler friendloadedHandler;
	private CoreUser.LoggedHandler loggedHandler;


	void Awake ()
	{
		SubscribeHandlers ();

	}

	private void SubscribeHandlers()
	{
		friendloadedHandler =  new CoreUser.FriendLoadedHandler(FriendLoaded);
		loggedHandler = new CoreUser.LoggedHandler(UserLogged);

		CoreUser.instance.onFriendLoaded += friendloadedHandler;
		CoreUser.instance.onLogged += loggedHandler;
	}


	// Insert all items
	private void InsertEntries(List<UserEntry> entries, bool isGlobal = false)
	{
		// Global rows are sorted by their rank for this board, because the loads add them in
		// ascending score order and in two batches.
		if (isGlobal) {
			if (!activedGlobal)
				return;
			else
				entries.Sort(
					delegate(UserEntry x, UserEntry y) {
						return x.ranks[boardID].CompareTo(y.ranks[boardID]);
					});
				
		}else {
			if (activedGlobal)
				return;
		}

		loading.SetActive (false);
		currentEntry = 0;
		positionY = 0;

		if (gameObject.activeSelf) {


			// showMe is always true here, so rows begin 50 units down and the pinned row is always
			// filled.
			bool showMe = true;

			// The pinned rank defaults to myRank, which is the count of global scores at or above
			// the user's. It is replaced by the user's own rank when the list contains them.
			long rank = myRank;

			if (showMe) {
				positionY = 50;
			}

			for (int i = 0; i < entries.Count; i ++) {

				if (entries[i].auId == CoreUser.instance.user.auId)
					rank = entries[i].ranks[boardID];

				InsertEntry (entries [i]);
			}

			if (showMe) {

				boardIcon.sprite = boardID == "Total" ? total_icon : song_icon;
				boardItemMe.gameObject.SetActive (true);
				boardItemMe.SetupMe (rank, myScore, CoreUser.instance.user.photoUrl);
			}else 
				boardItemMe.gameObject.SetActive (false);

		}
	}


	private void InsertEntry(UserEntry entry)
	{
		// Rows are pooled. A clone of the boardItem template is made only when a list is longer
		// than any earlier one, and unused rows stay hidden by ShowLeaderBoard.
		if (currentEntry >= boardItems.Count) {

			GameObject obj = Instantiate (boardItem.gameObject);
			boardItems.Add (obj.GetComponent<BoardItem> ());
		}

		boardItems [currentEntry].gameObject.SetActive (true); 

		boardItems [currentEntry].transform.SetParent (boardItem.transform.parent, false); 
		// Each row sits positionY below the template, and rows are 105 units apart; for example,
		// the third row lies 50 + 210 = 260 units below the template.
		boardItems [currentEntry].transform.localPosition = boardItem.transform.localPosition + Vector3.down * positionY; 

		boardItems[currentEntry].Setup (entry, boardID);

		positionY += 105f;

		currentEntry ++;

		// The scroll content grows with each row, plus 400 units of slack.
		container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical  , positionY + 400);
	}

	public void ShowFriendsBoard () {

		tab1Text.color = Color.white;
		tab2Text.color = Color.gray;

		iTween.MoveTo(activeTab , iTween.Hash ("x", 0 ,"time", 0.3f , "islocal", true));
		ShowLeaderBoard (false);
	}


	public void ShowGlobalBoard () {

		tab1Text.color = Color.gray;
		tab2Text.color = Color.white;
		iTween.MoveTo(activeTab , iTween.Hash ("x", 150 ,"time", 0.3f , "islocal", true));
		ShowLeaderBoard (true);
	}


	void ShowLeaderBoard(bool isGlobal = false) {
		
		// Set before the login check, so a list that finishes loading later is drawn only if its
		// tab is the one picked last.
		activedGlobal = isGlobal;
		boardItemMe.gameObject.SetActive (false);

		if (CoreUser.instance.user != null) {

			facebookLogin.SetActive (false);


		}else {
			facebookLogin.SetActive (true);
			return;
		}

		if (boardID == "Total")
			boardIcon.sprite = total_icon;
		else
			boardIcon.sprite = song_icon;
		

		// Every pooled row is hidden before drawing or loading, so no rows from the other tab
		// remain visible.
		for (int i = 0; i < boardItems.Count; i ++) {
			boardItems[i].gameObject.SetActive(false); 
		}

		if (isGlobal) {

			// check if loading
			if (isLoadingGlobal)
				loading.SetActive (true);
			else {
				if (globalList == null) {

					AnalysticHelper.Rank_View(FIRE_EVENT.Global_Rank_View, boardID);

					// Load global list when first time
					globalList = new List<UserEntry>();
					loading.SetActive (true);
					isLoadingGlobal = true;


					// Reads every score at or above myScore in ascending order, so ChildrenCount
					// becomes the user's rank, counting ties. ContinueWithOnMainThread runs the
					// callback on Unity's main thread.
					CoreUser.instance.db.Child("LeaderBoards").Child(boardID).OrderByValue().StartAt(myScore).LimitToFirst(99999).GetValueAsync().ContinueWithOnMainThread(task => {

						if (task.IsFaulted) {
							GlobalLoadFailed ();
						} else if (task.IsCompleted) {


							myRank = task.Result.ChildrenCount;


							// Near the top (the Total board, or a rank under 50) the list shows
							// the highest scores; otherwise it shows a window around the user's
							// score.
							if (boardID == "Total" || myRank < 50) {
								
								long rank = 0;
								// Example: 30 scores at or above the user give count = 10.
								// Iterations 11 to 30, which are the 20 highest scores, are kept
								// and ranked 30 + 1 - rank, from 20 down to 1.
								long count = task.Result.ChildrenCount - limit * 2;

								foreach (DataSnapshot childSnapshot in task.Result.Children) {
									
									rank ++;
									if (rank > count) {
										var entry = new UserEntry (childSnapshot, boardID, task.Result.ChildrenCount + 1 - rank);
										globalList.Add (entry);
									}
								}



								// With fewer than 20 such scores, the list is filled with the best
								// scores below the user. For example, 5 scores above fetch 15
								// below, ranked 20 down to 6 as the ascending results are walked.
								if (globalList.Count < limit * 2) {
									
									long r = globalList.Count;


									CoreUser.instance.db.Child("LeaderBoards").Child(boardID).OrderByValue().EndAt(myScore - 1).LimitToLast(limit * 2 - globalList.Count).GetValueAsync().ContinueWithOnMainThread(task2 => {

										if (task2.IsFaulted) {
											GlobalLoadFailed ();
										} else if (task2.IsCompleted) {

											r += task2.Result.ChildrenCount;

											foreach (DataSnapshot childSnapshot in task2.Result.Children) {
												var entry = new UserEntry (childSnapshot, boardID, r);
												globalList.Add (entry);
												r --;
											}

											UpdateEntries ();
										}
									});

								}else 
									UpdateEntries ();


							}else {
								
								long r = task.Result.ChildrenCount;

								foreach (DataSnapshot childSnapshot in task.Result.Children) {
									var entry = new UserEntry (childSnapshot, boardID, r);

									globalList.Add (entry);

									// The first iterations are the lowest scores at or above the
									// user. The loop stops after 11 entries, ranked N down to N -
									// 10, where N is the user's rank.
									if (task.Result.ChildrenCount - r  == limit )
										break;

									r --;
								}

								// Next come the 10 best scores below the user, ranked N + 10 down
								// to N + 1.
								r = task.Result.ChildrenCount;

								CoreUser.instance.db.Child("LeaderBoards").Child(boardID).OrderByValue().EndAt(myScore - 1).LimitToLast(limit).GetValueAsync().ContinueWithOnMainThread(task2 => {

									if (task2.IsFaulted) {
										GlobalLoadFailed ();
									} else if (task2.IsCompleted) {

										r += task2.Result.ChildrenCount;

										foreach (DataSnapshot childSnapshot in task2.Result.Children) {
											
											var entry = new UserEntry (childSnapshot, boardID, r);

											globalList.Add (entry);

											r --;
										}
										UpdateEntries ();
									}
								});
							}
		
						}
					});
				} else 
					InsertEntries(globalList, true);
			}

		} else {

			// Load friend board
			// check if loading
			if (isLoadingFriend)
				loading.SetActive (true);
			else {
				
				if (friendList == null) {
					loading.SetActive (true);
					isLoadingFriend = true;

					AnalysticHelper.Rank_View(FIRE_EVENT.Friend_Rank_View, boardID);

					CoreUser.instance.ReloadFriends (false);
				}
				else 
					InsertEntries(friendList, false);
			} 
		}


	}


	/// <summary>
	/// A failed read leaves no list, so the next visit to the global tab tries again.
	/// </summary>
	private void GlobalLoadFailed() {
		globalList = null;
		isLoadingGlobal = false;
		loading.SetActive (false);
	}


	private void UpdateEntries() {

		// Counts finished user reads across the callbacks; the list is drawn only once every entry
		// has answered.
		int itemDone = 0;

		// A board with no scores has no record to wait for.
		if (globalList.Count == 0) {
			isLoadingGlobal = false;
			InsertEntries(globalList, true);
		}

		foreach (var entry in globalList) {


			CoreUser.instance.db.Child("Users").Child(entry.auId).GetValueAsync().ContinueWithOnMainThread(task => {

				// A failed read still counts toward itemDone, so one missing user cannot stall the
				// board.
				if (task.IsFaulted) {

				} else if (task.IsCompleted) {

					// The score taken from the LeaderBoards node is restored after Bind, so the
					// row shows the board's value.
					var s = entry.scores[boardID];
					entry.Bind (task.Result);
					entry.scores [boardID] = s;

				}

				itemDone ++;
				if (itemDone == globalList.Count) {
					isLoadingGlobal = false;
					InsertEntries(globalList, true);
				}
			});
		}
		
	}


	public void FacebookLogin_Click() {
		SoundManager.instance.PlayGameButton ();

		CoreUser.instance.FacebookLogin ();
	}


	/// <summary>
	/// While the popup is open, a login hides the login button and shows the loading indicator.
	/// </summary>
	void UserLogged() {
		if (gameObject.activeSelf) {
			loading.SetActive (true);
			facebookLogin.SetActive (false);
		}
	}


	void FriendLoaded() {


		isLoadingFriend = false;
		// Runs on every friend load, even one this popup did not request; the list is built for
		// the current boardID.
		friendList = CoreUser.instance.GetFriendList(boardID);

		// Redraws the tab on show; a friends list that arrives on the global tab waits for the
		// friends tab.
		if (gameObject != null && gameObject.activeSelf)
			ShowLeaderBoard (activedGlobal);
	}



	public void SetupBoard(string boardID, int myScore)
	{
		container.anchoredPosition = Vector2.zero;
		gameObject.SetActive (true);

		// Reopening the same board keeps the cached lists, the loading flags and the stored
		// myScore. A new board clears all of them so that both tabs load again.
		if (this.boardID != boardID) {

			if (boardID == "Total") {
				titleText.text = LocalizationManager.instance.GetLocalizedValue ("LEADERBOARD");
				boardIcon.sprite = total_icon;
			}else {
				titleText.text =  RemoteFilesData.instance.songList [Util.BoardToSongId(boardID)].name;
				boardIcon.sprite = song_icon;
			}
	
			this.boardID = boardID;
			this.myScore = myScore;

			globalList = null;
			friendList = null;

			isLoadingFriend = false;
			isLoadingGlobal = false;
		}

		// The popup always opens on the friends tab.
		ShowFriendsBoard ();
	}


	public void Close() {
		SoundManager.instance.PlayGameButton ();
		StartCoroutine (HidePopup());
	}

	private IEnumerator HidePopup() {
	
		iTween.MoveTo(gameObject , iTween.Hash ("y", 820 ,"time", 0.3f , "delay", 0f , "easetype", "easeInExpo", "islocal", true));
		yield return new WaitForSeconds(0.31f);

		// The popup is deactivated for reuse while a HomeManager exists and destroyed otherwise;
		// the 0.31 s wait outlasts the 0.3 s slide.
		if (HomeManager.instance != null)
			gameObject.SetActive (false);
		else
			Destroy (gameObject);
	}




	void OnEnable() {

		// Starts at local y 820 and slides to 0 on every enable.
		Vector3 pos = gameObject.transform.localPosition;
		pos.y = 820;
		gameObject.transform.localPosition = pos;
		iTween.MoveTo(gameObject , iTween.Hash ("y", 0 ,"time", 0.3f , "delay", 0f , "easetype", "easeOutExpo", "islocal", true));
	}




	void OnDestroy ()
	{
		// Removes the same delegate instances that SubscribeHandlers added, which is why they are
		// kept in fields.
		CoreUser.instance.onFriendLoaded -= friendloadedHandler;
		CoreUser.instance.onLogged -= loggedHandler;
	}
}
