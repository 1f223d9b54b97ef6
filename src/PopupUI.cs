/*
 * Base for popups. On enable it fades in bg and slides the child named Window, or the object
 * itself when there is no Window, from world y 15 down to 0. Close plays the button sound and runs
 * the reverse animation, then destroys or deactivates the object according to destroyOnClose.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PopupUI : MonoBehaviour {


	public Image bg;
	public bool destroyOnClose = false;

	void OnEnable () {
		StartCoroutine (ShowPopup ());
	}



	private IEnumerator ShowPopup() {

		Transform window = transform.Find ("Window");
		if (window != null) {

			// The alpha is set to 0 first so each fade starts from transparent.
			bg.canvasRenderer.SetAlpha (0);
			bg.CrossFadeAlpha (1, 0.3f, false);

			// These positions are world space, not local like the 820-based subclasses.
			window.gameObject.transform.position = Vector3.up * 15;
			iTween.MoveTo(window.gameObject , iTween.Hash ("y", 0 ,"time", 0.3f , "delay", 0f , "easetype", "easeOutExpo"));

		}else {

			gameObject.transform.position = Vector3.up * 15;
			iTween.MoveTo(gameObject , iTween.Hash ("y", 0 ,"time", 0.3f , "delay", 0f , "easetype", "easeOutExpo"));

		}
		yield return null;
	}




	public void Close() {
		SoundManager.instance.PlayGameButton ();
		StartCoroutine (HidePopup());
	}

	private IEnumerator HidePopup() {


		Transform window = transform.Find ("Window");
		if (window != null) {

			bg.CrossFadeAlpha (0, 0.3f, false);
			iTween.MoveTo(window.gameObject , iTween.Hash ("y", 15f ,"time", 0.3f , "delay", 0f , "easetype", "easeInExpo"));
			yield return new WaitForSeconds(0.3f);

		}else {
			iTween.MoveTo(gameObject , iTween.Hash ("y", 15f ,"time", 0.3f , "delay", 0f , "easetype", "easeInExpo"));
			yield return new WaitForSeconds(0.3f);

		}

		if (destroyOnClose)
			Destroy (gameObject);
		else
			gameObject.SetActive (false);
	}
}
