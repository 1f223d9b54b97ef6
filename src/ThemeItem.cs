/*
 * Controls one theme tile. Its locked and selected icon arrays show its state, and CoreData stores
 * whether the theme is open and which theme is selected. A tile can be unlocked with diamonds at
 * RemoteVariables.ThemePrice or through a reward video. Selecting a tile calls
 * ThemeList.UnSelectTheme before turning this tile's own selected icons on.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThemeItem : MonoBehaviour {
	public int id;

	public Text priceText;

	public THEME_STATUS status;

	public GameObject[] selectedIcons;
	public GameObject[] lockedIcons;
	public Text[] texts;
	public Image[] images;

	/// <summary>
	/// Restores the saved state on start: an open theme is unlocked again, and the saved selection
	/// is reselected without a sound.
	/// </summary>
	void Start(){
		if (CoreData.IsOpenTheme (id)) {//Is open
			UnlockTheme();
			if (CoreData.GetSelectedTheme () == id) {
				SelectTheme (false);
			}
		}
		if (priceText != null) {
			priceText.text = RemoteVariables.ThemePrice.ToString();
		}
	}

	/// <summary>
	/// Applies the alpha to every non-null text and image of the tile.
	/// </summary>
	public void SetColor(float alpha){
		for(int i = 0; i < texts.Length; i++){
			if(texts[i] != null){
				texts[i].canvasRenderer.SetAlpha(alpha);
			}
		}
		
		for(int i = 0; i < images.Length; i++){
			if(images[i] != null){
				images[i].canvasRenderer.SetAlpha(alpha);
			}
		}
	}
	public void Active(){
		// Taps on a locked tile do nothing. Tapping the theme that is already selected returns
		// home and closes the theme list.
		if(status != THEME_STATUS.LOCKED){
			if(CoreData.GetSelectedTheme() == id){
				HomeManager.instance.ShowHome();
				HomeManager.instance.styleList.SetActive (false);
				SoundManager.instance.PlayGameButton();
			} else {
				SelectTheme();
			}
		}
	}
	
	public void UnlockTheme(){
		for(int i = 0; i < lockedIcons.Length; i++){
			if(lockedIcons[i] != null){
				lockedIcons[i].SetActive(false);
			}
		}
		CoreData.SetOpenTheme (id);
		status = THEME_STATUS.OPENED;
	}

	public void UnSelect(){
		for(int i = 0; i < selectedIcons.Length; i++){
			if(selectedIcons[i] != null){
				selectedIcons[i].SetActive (false);
			}
		}
	}

	public void SelectTheme(bool sound = true){
		if(sound){
			SoundManager.instance.PlaySelect();
		}
		ThemeList.instance.UnSelectTheme();
		
		for(int i = 0; i < selectedIcons.Length; i++){
			if(selectedIcons[i] != null){
				selectedIcons[i].SetActive (true);
			}
		}
		CoreData.SetSelectedTheme (id);
	}

	public void PayDiamonds(){
		SoundManager.instance.PlayGameButton ();
		// With a price of 50 and 60 diamonds, 50 is taken, leaving 10, and the theme is unlocked
		// and selected.
		if (CoreData.instance.GetDiamonds () >= RemoteVariables.ThemePrice) {
			TopBar.instance.UpdateDiamond(-RemoteVariables.ThemePrice);
			UnlockTheme();
			SelectTheme();
		} else {
			Util.ShowPopUp("NeedDiamonds");
		}
	}

	public void PlayVideo(){//Open with watch video
		SoundManager.instance.PlayGameButton();
		AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKTHEME, null);
	}
}
