/*
 * Diamond shop popup. Its buttons start a rewarded ad or a purchase through AdsManager and
 * InAppPurchaser, and CompletedPurchase credits the diamonds shown on the package's label. The
 * static instance holds the Shop whose Awake ran last.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Shop : PopupUI
{
	public static Shop instance;

	private void Awake() {
		instance = this;
	}

	public void ShowAds() {

		SoundManager.instance.PlayGameButton ();
		AdsManager.instance.ShowRewardAds(VIDEOREWARD.GETDIAMOND, null);
	}

	public void PurchasePackage(int id) {

		SoundManager.instance.PlayGameButton ();
		InAppPurchaser.instance.BuyDiamonds (id);
	}

	public void CompletedPurchase(int id) {

		// The amount is parsed from a label path; for example, id 2 reads Window/Package2/Diamond.
		int diamond = int.Parse (transform.Find ("Window/Package" + id + "/Diamond").GetComponent<Text> ().text);


		TopBar.instance.UpdateDiamond (diamond);
		Util.ShowMessage (LocalizationManager.instance.GetLocalizedValue ("PURCHASE_SUCCESS"), 0);
	}



	/// <summary>
	/// Requires a Window child: bg fades in while the window slides from local y 820 to 0.
	/// </summary>
	new void OnEnable() {

		Transform window = transform.Find ("Window");

		bg.canvasRenderer.SetAlpha (0);
		bg.CrossFadeAlpha (1, 0.3f, false);

		Vector3 pos = window.transform.localPosition;
		pos.y = 820;
		window.transform.localPosition = pos;
		iTween.MoveTo(window.gameObject , iTween.Hash ("y", 0 ,"time", 0.3f , "delay", 0f , "easetype", "easeOutExpo", "islocal", true));
	}



	new public void Close() {
		SoundManager.instance.PlayGameButton ();
		StartCoroutine (HidePopup());
	}

	/// <summary>
	/// Unlike the base version, this always destroys the shop after the 0.31 s slide out.
	/// </summary>
	new private IEnumerator HidePopup() {

		Transform window = transform.Find ("Window");

		bg.CrossFadeAlpha (0, 0.3f, false);
		iTween.MoveTo(window.gameObject , iTween.Hash ("y", 820 ,"time", 0.3f , "delay", 0f , "easetype", "easeInExpo", "islocal", true));
		yield return new WaitForSeconds(0.31f);

		Destroy (gameObject);
	}
}
