/*
 * Builds the song list once from RemoteFilesData's songList values. Each song gets one row, copied
 * from a template chosen by its song type and stacked downward. items keeps the rows in creation
 * order, so restacking and in-place replacement both follow that order. OpenSong swaps a locked
 * row for an opened copy at the same spot and index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SongList : MonoBehaviour {

	public static SongList instance;
	public RectTransform container;
	public GameObject openedItem;
	public GameObject lockedItem;
	public GameObject videoItem;
	public GameObject inviteItem;
	public GameObject facebookButton;
	public Transform currentTransform;

	private List<GameObject> items = new List<GameObject>();

	void Awake(){
		instance = this;
	}

	void Start(){
		// The first row sits 460 below the template, or 350 when bonus_sharing is 1 and the
		// Facebook button is hidden. Each further row is 105 lower, and the container height is
		// the final position plus 130. For example, three rows land at 460, 565 and 670, giving a
		// height of 905.
		float position = 460;
		if(PlayerPrefs.GetInt("bonus_sharing", 0) == 1){
			facebookButton.SetActive(false);
			position = 350;
		}

		foreach (Item item in RemoteFilesData.instance.songList.Values) {
			SONGTYPE type = Configuration.GetSongType(item.path, item.type);

			GameObject go;
			switch(type){
			case SONGTYPE.VIDEO:
				go = GameObject.Instantiate(videoItem);
				break;
			case SONGTYPE.OPEN:
				go = GameObject.Instantiate (openedItem);
				break;
			case SONGTYPE.INVITE:
				go = GameObject.Instantiate(inviteItem);
				break;
			default:
				go = GameObject.Instantiate(lockedItem);
				break;
			}
			go.GetComponent<SongItem>().SetSong(type, item);
			go.SetActive (true);
			go.transform.SetParent (openedItem.transform.parent, false);
			// The offset is added to the position the copy keeps from the template, so the
			// template's x is preserved.
			go.transform.localPosition += Vector3.down * position;
			items.Add (go);

			position += 105;
		}
		container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, position + 130);
	}

	public void ReloadSongs(){
		foreach (GameObject item in items) {
			Destroy(item);
		}
		items.Clear();

		// Running Start again rereads bonus_sharing and each song type, so changed unlocks show
		// up.
		Start ();
	}

	public void DisableFacebookButton(){
		facebookButton.SetActive (false);

		// Restacks the existing rows from 350, the same start Start uses when bonus_sharing is
		// set.
		float position = 350;

		foreach (GameObject item in items) {
			item.transform.localPosition = openedItem.transform.localPosition + Vector3.down * position;
			position += 105;
		}
	}

	public void OpenSong(Transform source){
		string songID = source.GetComponent<SongItem>().songID;
		Configuration.SetOpenSong (songID);
		GameObject go = GameObject.Instantiate (openedItem);
		go.GetComponent<SongItem>().SetSong(SONGTYPE.OPEN, RemoteFilesData.instance.songList [songID]);
		go.SetActive (true);
		go.transform.SetParent (openedItem.transform.parent, false);
		go.transform.localPosition = source.localPosition;
		// The new row takes the old row's index, so later restacking keeps the same order.
		items[items.IndexOf(source.gameObject)] = go;
		DestroyObject (source.gameObject);
	}
	
	public void OpenSongByID(string songId){
		foreach(GameObject item in items){
			// OpenSong puts the new row in the old one's place in items.
			if(item != null && item.GetComponent<SongItem>().songID == songId){
				OpenSong(item.transform);
				// This must stop here, because OpenSong replaced an element of items through its
				// indexer, which changes the list's version; continuing the foreach would make the
				// next MoveNext throw.
				break;
			}
		}
	}

	public void Close(){
		SoundManager.instance.PlayGameButton ();
		HomeManager.instance.ShowHome ();
		gameObject.SetActive (false);
	}
}
