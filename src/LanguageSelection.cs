/*
 * Language picker that marks the saved language and switches language on click. Each child of
 * langContainer named after an entry of LocalizationManager.instance.supportedList gets a click
 * listener. A click saves the chosen name in Configuration and reloads the dictionary from the
 * remote language data. The shared langActive marker moves under the selected item.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelection : PopupUI {


	public Text langText;
	public GameObject langContainer;
	public GameObject langActive;


	private int selectedId;


	void Start () {

		string languageID = Configuration.GetLanguageID ();

		// Starts at index 1, so the first supported entry never gets a listener and is never
		// marked.
		for (int i = 1; i < LocalizationManager.instance.supportedList.Count; i ++) {

			Transform lang = langContainer.transform.Find (LocalizationManager.instance.supportedList [i]);
			if (lang != null) {

				if (LocalizationManager.instance.supportedList [i] == languageID) {
					ActiveItem (lang.gameObject);
					selectedId = i;
					langText.text =  LocalizationManager.instance.supportedList [i];
				}

				// A copy of i is taken because a for-loop variable is shared by all lambdas;
				// without the copy every button would see the final value.
				int id = i;
				lang.GetComponent<Button> ().onClick.AddListener (() => LanguageClick (id));
			}
		}
	}


	private void LanguageClick(int i) {
		SoundManager.instance.PlayGameButton ();

		// Clicking the language that is already selected does nothing.
		if (selectedId != i) {

			langText.text =  LocalizationManager.instance.supportedList [i];

			string lang = LocalizationManager.instance.supportedList [i];

			Configuration.SetLanguageID (lang);

			LocalizationManager.instance.GetDictionary (RemoteFilesData.GetLanguageData (), lang);

			Transform currentLang = langContainer.transform.Find (LocalizationManager.instance.supportedList [selectedId]);
			if (currentLang != null) {
				DeactiveItem (currentLang.gameObject);
			}

			Transform selectedLang = langContainer.transform.Find (LocalizationManager.instance.supportedList [i]);
			if (selectedLang != null) {
				ActiveItem (selectedLang.gameObject);
			}

			selectedId = i;


			AnalysticHelper.ButtonClick(FIRE_EVENT.Change_Language);
		}


	}




	private void ActiveItem(GameObject item) {
		item.transform.Find ("Deactive").gameObject.SetActive (false);
		// Reparenting the single marker means only one item shows it at a time.
		langActive.transform.SetParent (item.transform, false);
	}

	private void DeactiveItem(GameObject item) {
		item.transform.Find ("Deactive").gameObject.SetActive (true);
	}





}
