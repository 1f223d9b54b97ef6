/*
 * Fills one leaderboard row from a UserEntry, or fills the pinned row for the current user through
 * SetupMe. Ranks 1 to 3 get medal sprites and other ranks show a plain number. All sprites come
 * from LeaderBoardUI.instance.boardManager. Avatars are fetched by a coroutine that records the
 * last requested address in photoUrl, so setting a row again with the same address keeps its
 * sprite instead of downloading it again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BoardItem : MonoBehaviour {


	public Image bg;
	public Image avatarImage;
	public Text nameText;
	public Text scoreText;
	public Image rankBg;
	public Text rankText;


	public string photoUrl;


	public void Setup (UserEntry entry, string boardID) {

		nameText.text = entry.name;	

		// A missing scores dictionary or a missing board key shows a score of 0, but entry.ranks
		// is indexed with boardID without any check.
		if (entry.scores != null && entry.scores.ContainsKey (boardID))
			scoreText.text = LocalizationManager.instance.GetLocalizedValue ("SCORE_X").Replace("{0}", entry.scores[boardID].ToString());
		else
			scoreText.text = LocalizationManager.instance.GetLocalizedValue ("SCORE_X").Replace("{0}", "0");

		// Cleared first so ranks 1 to 3 show only the medal sprite; a number is written only in
		// the final branch.
		rankText.text = string.Empty;

		if (entry.ranks[boardID] == 1) {
			if (boardID == "Total")
				rankBg.sprite = LeaderBoardUI.instance.boardManager.total_rank1;
			else
				rankBg.sprite = LeaderBoardUI.instance.boardManager.song_rank1;

		}else if (entry.ranks[boardID] == 2) {
			if (boardID == "Total")
				rankBg.sprite = LeaderBoardUI.instance.boardManager.total_rank2;
			else
				rankBg.sprite = LeaderBoardUI.instance.boardManager.song_rank2;

		}else if (entry.ranks[boardID] == 3) {
			if (boardID == "Total")
				rankBg.sprite = LeaderBoardUI.instance.boardManager.total_rank3;
			else
				rankBg.sprite = LeaderBoardUI.instance.boardManager.song_rank3;

		}else {
			rankBg.sprite = LeaderBoardUI.instance.boardManager.rankBgDefault;
			rankText.text = entry.ranks[boardID].ToString ();
		}

		if(entry.photoUrl != null)
			StartCoroutine (UpdateProfilePhoto (entry.photoUrl));
		else {
			// The row no longer shows a photo, so a later photo address is downloaded again.
			photoUrl = null;
			avatarImage.sprite = LeaderBoardUI.instance.boardManager.avatarDefault;
		}
	

		// The current user's row gets the bgMe background and white text. Other rows copy
		// rankText's colour, and the score uses that colour at 70% alpha.
		if (CoreUser.instance.user != null && entry.auId == CoreUser.instance.user.auId) {

			bg.sprite = LeaderBoardUI.instance.boardManager.bgMe;
			
			nameText.color = Color.white;
			scoreText.color = Color.white;

		}else {

			bg.sprite = LeaderBoardUI.instance.boardManager.bgDefault;

			nameText.color = rankText.color;
			Color c = rankText.color;
			c.a = 0.7f;
			scoreText.color = c;

		}
	}


	public void SetupMe(long rank, int score, string url) {
		
		scoreText.text = LocalizationManager.instance.GetLocalizedValue ("SCORE_X").Replace("{0}", score > 0 ? score.ToString () : "--");
		// A score of zero or less shows "--" for both the score and the rank.
		rankText.text = score > 0 ? rank.ToString() : "--";

		// An inactive GameObject cannot start a coroutine, so an inactive row falls back to the
		// default avatar.
		if(url != null && gameObject.activeSelf)
			StartCoroutine (UpdateProfilePhoto (url));
		else {
			photoUrl = null;
			avatarImage.sprite = LeaderBoardUI.instance.boardManager.avatarDefault;
		}
	}


	private IEnumerator UpdateProfilePhoto(string url) {
	
		// Example: calling Setup twice with the same address skips the second download, while
		// resetting photoUrl to null forces the next download.
		if (this.photoUrl != url) {

			this.photoUrl = url;
			avatarImage.sprite = LeaderBoardUI.instance.boardManager.avatarDefault;

			using (WWW www = new WWW(url)) {

				yield return www;
				if(www.error == null) {

					// An ArgumentException from building the texture or sprite is logged, and the
					// avatar stays as the default sprite set above.
					try {
						Texture2D photo = Util.RoundTexture (www.texture);
						avatarImage.sprite = Sprite.Create(photo, new Rect(0,0,photo.width,photo.height), new Vector2(0,0));
						www.Dispose();
					}catch(System.ArgumentException e){
						Debug.LogError(e.Message);
					}
				}
			}
		}
	}
}
