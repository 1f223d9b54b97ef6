/*
 * Provides one scene-transition overlay that lasts across scene loads. FadeTo fades to black and
 * loads a scene; when a custom song is given, it first downloads or waits for the song data and
 * loads it into the audio engine. After any scene load, OnSceneLoaded fades back in and shows an
 * error stored with SetError. isAnimated blocks further FadeTo calls until the next scene load or
 * a download failure.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using UnityEngine.UI;

public class SceneFader : MonoBehaviour {

	public static SceneFader instance;
	public Image img;
	public Text text;
	public AnimationCurve curve;
	public GameObject canvas;

	private AsyncOperation async;
	
	public bool isAnimated;
	private Color tColor = new Color (0, 0, 0, 0);
	private float tSpeed;

	public GameObject loadingBar;
	public Image loadingProgress;
	public Text percent;
	private float loadSongTime = 5f;
	private string messageError;
	private float startLoadTime;

	/// <summary>
	/// The first instance survives scene loads, and any later copy destroys itself.
	/// </summary>
	void Awake(){
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad (gameObject);
		} else if (instance != null) {
			Destroy (gameObject);
		}
	}

	void Start(){
		SceneManager.sceneLoaded += OnSceneLoaded;
		// The per-frame step is fixed from the first frame's deltaTime times 3. At 0.0167 s that
		// is 0.05, so a fade takes about 20 frames even if the frame rate changes later.
		tSpeed = Time.deltaTime * 3;
	}

	public void SetError(string error){
		messageError = error;
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode){
		isAnimated = false;
		StartCoroutine (FadeIn ());
	}

	public void FadeTo(string scene, string song = null){
		if (!isAnimated) {
			isAnimated = true;
			StartCoroutine (FadeOut (scene, song));
		}
	}

	/// <summary>
	/// Runs t from 1 down to 0, so the curve is read backwards to lift the black overlay.
	/// </summary>
	IEnumerator FadeIn(){
		img.canvasRenderer.SetAlpha(1);
		text.transform.gameObject.SetActive (false);
		loadingBar.SetActive (false);
		
		float t = 1f;
		while (t > 0f) {
			t -= tSpeed;
			float a = curve.Evaluate (t);
			tColor.a = a;
			img.color = tColor;
			yield return null;
		}

		canvas.SetActive (false);
		if (messageError != null) {
			Util.ShowMessage(messageError, 1);
			messageError = null;
		}
	}

	IEnumerator FadeOut(string scene, string song = null){
		canvas.SetActive (true);
		loadingBar.SetActive (false);
		float t = 0f;

		// When IsNewData is true, the fade to black is skipped and the song is downloaded with a
		// progress bar instead.
		bool newData = false;
		if (song != null) {
			newData = RemoteFilesData.instance.IsNewData (song);
		}

		if (!newData) {
			img.canvasRenderer.SetAlpha(1);
			while (t < 1f) {
				t += tSpeed;
				tColor.a = curve.Evaluate (t);
				img.color = tColor;
				yield return null;
			}
		}
			
		if (newData) {
			// In the home scene this opens tips style 2. In the game scene it hides game over and
			// leaves the overlay dimmed to alpha 0.7.
			if (HomeManager.instance != null) {
				HomeManager.instance.ShowTips(2);
			} else if (UIController.ui != null) {
				UIController.ui.gameover.SetActive (false);

				tColor.a = 1;
				img.color = tColor;
				img.canvasRenderer.SetAlpha(.7f);
			}
		} else {
			// A song's scene load starts below, once the song is ready, so a song that fails to
			// load leaves no held load that would hold back every later one.
			if (song == null) {
				async = SceneManager.LoadSceneAsync(scene);
				// Keeps the loaded scene from switching in until the end.
				async.allowSceneActivation = false;
			}
			//load scene
			text.transform.gameObject.SetActive (true);
		}

		if (song != null) {//custom song
			if (newData) {
				RemoteFilesData.instance.PrepareRemoteData (song);

				percent.text = string.Empty;
				loadingProgress.fillAmount = 0;
				loadingBar.SetActive (true);
				// Polls every frame. An error ends the coroutine through DownloadFailed, and no
				// scene is loaded.
				while (!RemoteFilesData.instance.loadedCurrentPath) {
					if (RemoteFilesData.instance.GetError() != null) {
						DownloadFailed(scene);
						yield break;
					}
					UpdateProgress ();
					yield return null;
				}
			} else {
				// The data is not new, so this waits at most loadSongTime (5 s) for
				// loadedCurrentPath.
				startLoadTime = Time.time;
				while (!RemoteFilesData.instance.loadedCurrentPath) {
					if (Time.time - startLoadTime > loadSongTime) {
						DownloadFailed(scene);
						yield break;
					}
					yield return null;
				}
			}

			SuperpoweredSDK.instance.LoadMusic(RemoteFilesData.LocalPath(song), false, false);
			startLoadTime = Time.time;
			// The audio engine gets the same 5 s limit. On timeout the local song file is deleted
			// before the failure is reported.
			while(!SuperpoweredSDK.instance.IsReady()){
				if (Time.time - startLoadTime > loadSongTime) {
					RemoteFilesData.DeleteLocalFile(song);
					DownloadFailed(scene);
					yield break;
				}
				yield return null;
			}

			SuperpoweredSDK.instance.UpdateMusicLength ();

			async = SceneManager.LoadSceneAsync(scene);
		}

		// Lets the held load switch in, or, for a song, the load started just above.
		async.allowSceneActivation = true;
	}

	/// <summary>
	/// Hides the overlay and clears isAnimated, so FadeTo can be called again.
	/// </summary>
	void DownloadFailed(string scene){
		canvas.SetActive (false);
		Util.ShowMessage (LocalizationManager.instance.GetLocalizedValue("DOWNLOAD_FAILED"), 1);
		isAnimated = false;
	}

	void UpdateProgress(){

		float fillProgress = RemoteFilesData.instance.GetProgress();
		// The bar only grows: a fill of 0.40 followed by a progress of 0.42 gives 0.42 and "42%",
		// while a lower reading is ignored.
		if (fillProgress > loadingProgress.fillAmount) {
			loadingProgress.fillAmount = RemoteFilesData.instance.GetProgress();
			percent.text = Math.Round (100f * loadingProgress.fillAmount) + "%";
		}
	}
}
