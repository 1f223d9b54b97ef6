/*
 * Popup variant that slides in from local y 820 and out again, and always destroys itself after
 * closing, whatever destroyOnClose holds.
 */
using UnityEngine;
using System.Collections;

public class PopupUI2 : PopupUI {

	void OnEnable() {

		Vector3 pos = gameObject.transform.localPosition;
		pos.y = 820;
		gameObject.transform.localPosition = pos;
		iTween.MoveTo(gameObject , iTween.Hash ("y", 0 ,"time", 0.3f , "delay", 0f , "easetype", "easeOutExpo", "islocal", true));
	}



	/// <summary>
	/// The new keyword hides the base Close, so a call through a PopupUI reference runs the base
	/// version.
	/// </summary>
	new public void Close() {
		SoundManager.instance.PlayGameButton ();
		StartCoroutine (HidePopup());
	}

	new private IEnumerator HidePopup() {

		iTween.MoveTo(gameObject , iTween.Hash ("y", 820 ,"time", 0.3f , "delay", 0f , "easetype", "easeInExpo", "islocal", true));
		yield return new WaitForSeconds(0.31f);

		Destroy (gameObject);
	}
}
