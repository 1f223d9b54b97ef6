/*
 * Runs the settings panel. It toggles sound and music through Configuration and redraws their
 * buttons, opens the rating link, the remove-ads panel and language selection, and returns home on
 * close. Start shows the app version and subscribes to LocalizationManager's language-change event
 * to update the language label. OnDestroy removes that subscription again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingList : MonoBehaviour {
	public Image sound;
	public Image music;
	public Text langText;
	public Text versionText;

	void Start(){
		DisplayMusicButton ();
		DisplaySoundButton ();
		// Without a LocalizationManager there is no subscription, and the language label is left
		// as it is.
		if (LocalizationManager.instance != null) {
			Subscribe (LocalizationManager.instance);
			LanguageHasChanged ();
		}

		versionText.text = "V" + Application.version;
	}

	public void SoundToggle(){
		SoundManager.instance.PlayGameButton ();
		if (Configuration.instance.SoundIsOn ()) {
			Configuration.instance.SetSoundOff ();
		} else {
			Configuration.instance.SetSoundOn ();
		}

		DisplaySoundButton ();
	}

	public void MusicToggle(){
		SoundManager.instance.PlayGameButton ();
		if (Configuration.instance.MusicIsOn ()) {
			Configuration.instance.SetMusicOff ();
			// The new music state also takes effect at once on the home ground music, so this
			// needs HomeManager.instance in the scene.
			HomeManager.instance.groundMusic.StopMusic (false);
		} else {
			Configuration.instance.SetMusicOn ();
			HomeManager.instance.groundMusic.PlayMusic ();
		}

		DisplayMusicButton ();
	}

	/// <summary>
	/// When on, the image is enabled, the "Off" child is hidden and the "Text" child shows the
	/// localized "ON". When off, all of this is reversed. The sound button follows the same pattern
	/// and needs the same children.
	/// </summary>
	public void DisplayMusicButton(){
		if (Configuration.instance.MusicIsOn ()) {
			music.enabled = true;
			music.transform.Find ("Off").gameObject.SetActive (false);
			music.transform.Find ("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue ("ON");
		} else {
			music.enabled = false;
			music.transform.Find ("Off").gameObject.SetActive (true);
			music.transform.Find ("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue ("OFF");
		}
	}
	
	public void DisplaySoundButton(){
		if (Configuration.instance.SoundIsOn ()) {
			sound.enabled = true;
			sound.transform.Find ("Off").gameObject.SetActive (false);
			sound.transform.Find ("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue ("ON");
		} else {
			sound.enabled = false;
			sound.transform.Find ("Off").gameObject.SetActive (true);
			sound.transform.Find ("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue ("OFF");
		}
	}

	public void RateUs(){
		SoundManager.instance.PlayGameButton ();
		string url = Util.GetAppUrl ();
		// The URL is opened only when it is non-empty, but the click is logged either way.
		if (!string.IsNullOrEmpty (url))
			Application.OpenURL (url);

		AnalysticHelper.ButtonClick (FIRE_EVENT.Button_Rate_Us);
	}

	public void Close(){
		gameObject.SetActive (false);
		SoundManager.instance.PlayGameButton ();
		HomeManager.instance.ShowHome ();
	}

	public void ShowAdsPurchase(){
		AnalysticHelper.ButtonClick (FIRE_EVENT.Button_Remove_Ads);
		// The purchase panel opens only while isNoAds is 0, but the click is logged either way.
		if (Configuration.instance.isNoAds == 0) {
			SoundManager.instance.PlayGameButton ();
			HomeManager.instance.adsPurchase.gameObject.SetActive (true);
		}
	}
	
	public void ShowLanguageSelection(){
		SoundManager.instance.PlayGameButton ();
		HomeManager.instance.languageSelection.gameObject.SetActive (true);
	}

	private void LanguageHasChanged(){
		langText.text = Configuration.GetLanguageID ();
	}

	/// <summary>
	/// Kept so OnDestroy removes the same delegate instance that Subscribe added.
	/// </summary>
	LocalizationManager.LanguageChangeHandler handler;

	#region observer methods

	public void Subscribe(LocalizationManager localizationManager){
		handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
		localizationManager.OnLanguageChange += handler;
	}

	void OnDestroy(){
		if (LocalizationManager.instance != null) {
			LocalizationManager.instance.OnLanguageChange -= handler;
		}
	}

	#endregion
}
