/*
 * Shows a message and remembers what to do on close: code 1 returns to the home screen, code 2
 * shows the game-over panel, and any other code only hides the popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MessagePopup : MonoBehaviour {
	public Text message;
	private int func;

	public void Set(string msg, int setFunc = 0){
		message.text = msg;
		gameObject.SetActive (true);
		func = setFunc;
	}

	public void Close(){
		SoundManager.instance.PlayGameButton ();
		gameObject.SetActive (false);
		if(func == 1){//Try Again
			// A null instance means the home scene is not loaded, so the popup fades to it by
			// name.
			if(HomeManager.instance == null){//Load Home
				SceneFader.instance.FadeTo("Home");
			}else{
				HomeManager.instance.ShowHome();
			}
		}else if(func == 2){//Show Game Over
			UIController.ui.gameover.SetActive(true);
		}
	}
}
