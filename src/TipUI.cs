/*
 * Fades in the overlay, title and text over two seconds, then three seconds after enabling shows
 * the game-over screen and hides itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TipUI : MonoBehaviour {


	public Image overlay;
	public Text title;
	public Text text;


	void OnEnable ()
	{
		overlay.canvasRenderer.SetAlpha (0);
		title.canvasRenderer.SetAlpha (0);
		text.canvasRenderer.SetAlpha (0);

		overlay.CrossFadeAlpha (1, 2, false);
		title.CrossFadeAlpha (1, 2, false);
		text.CrossFadeAlpha (1, 2, false);

		StartCoroutine (FadeCompleted ());
	}


	IEnumerator FadeCompleted() {
		yield return new WaitForSeconds (3);
		UIController.ui.gameover.SetActive (true);
		gameObject.SetActive (false);
	}
}
