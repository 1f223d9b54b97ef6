/*
 * Wraps an Android native music player as a singleton that persists across scenes. Awake keeps the
 * first instance and passes the current activity to the plugin class, on which every playback call
 * is a static call. Positions and lengths cross the boundary in thousandths of a second and are
 * converted to seconds here. SmoothStop and SmoothPlay fade through SetVolume, which also records
 * currVolume for GetVolume. The two fades share one coroutine handle.
 */
using UnityEngine;
using System.Collections;
using System;

public class SuperpoweredSDK : MonoBehaviour
{
    public static SuperpoweredSDK instance;

    private AudioSource audioSource;
    private AndroidJavaClass unityPlayer;
    private AndroidJavaObject activity;
    private AndroidJavaObject context;
    private AndroidJavaClass musicPlay;
    private const float VOLUME = 1.0f;
    public float musicLength;
    private float currVolume = VOLUME;
    private bool isReady;
    private Coroutine coroutine;

    void Awake ()
    {
        // The first instance survives scene loads and binds to the plugin. Any later copy destroys
        // its own object.
        if(instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
            InitInstance();
        }
        else if(instance != null)
        {
            Destroy(this.gameObject);
        }
    }

	void InitInstance()
    {
	    unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	    activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		musicPlay = new AndroidJavaClass("com.minonia.superpowered.MusicPlay");
	    musicPlay.CallStatic<string>("SetContext", activity );
    }

	public void LoadMusic (string path, bool isPlayAfterLoad = false, bool isLoop = false) {
	    musicLength = 0;
		musicPlay.CallStatic<string>("onSuperpoweredLoadMusic",path, isPlayAfterLoad, isLoop);
    }
	
    public void PlayMusic() 
	{
	    musicPlay.CallStatic<String>("onSuperpoweredPlay");
    }
	
	public void PauseMusic()
	{
	    musicPlay.CallStatic<String>("onSuperpoweredPause");
    }
	
    public void SetSpeed(float speed)
    {
        musicPlay.CallStatic<String>("onSuperpoweredSetSpeed", speed);
    }

	private float GetLength(string path){
		return musicPlay.CallStatic<int>("onSuperpoweredGetLength",path) / 1000f;
	}

	public void UpdateMusicLength()
	{
	    // Native values are thousandths of a second, so 2500 becomes 2.5 seconds, and SetPosition
	    // multiplies back the same way.
	    musicLength = musicPlay.CallStatic<int>("onSuperpoweredGetCurrentLength") / 1000.0f;
    }
	
	public void SetPosition(float position, bool andStop = false)
	{
        musicPlay.CallStatic<String>("onSuperpoweredSetPosition", position * 1000.0f, andStop, false);
    }

	public float GetPosition()
	{
		return musicPlay.CallStatic<float>("onSuperpoweredGetPosition") / 1000.0f;
    }

	public float GetVolume()
	{
	    return currVolume;
    }

	public void SetVolume(float volume)
	{
	    musicPlay.CallStatic<string>("onSuperpoweredSetVolume", volume);
	    currVolume = volume;
	}

	public bool IsPlaying()
	{
		return musicPlay.CallStatic<bool>("onSuperpoweredIsPlaying");
    }

	public bool IsReady()
	{
	    int loadMusicResult = musicPlay.CallStatic<int>("onSuperpoweredLoadMusicResult");

	    // Ready accepts results 0 and 2, finished only 2, so anything IsFinished accepts also
	    // passes IsReady.
	    return (loadMusicResult == 0 || loadMusicResult == 2);
    }

	public bool IsFinished()
	{
	    int loadMusicResult = musicPlay.CallStatic<int>("onSuperpoweredLoadMusicResult");
	    return (loadMusicResult == 2);
    }

    public void SmoothStop(float sec)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        // Starting either fade stops the one in progress, so a stop and a play never fight over
        // volume.
        coroutine = StartCoroutine(_SmoothStop(sec));
    }

    public void SmoothPlay(float sec)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = StartCoroutine(_SmoothPlay(sec));
    }

	void OnApplicationPause(bool pauseStatus) 
	{
	    if (pauseStatus)
	    {
	        musicPlay.CallStatic<String>("onSuperpoweredPause");
	        musicPlay.CallStatic<String>("onSuperpoweredBackground");
	    }
	    else
	    {
	        musicPlay.CallStatic<String>("onSuperpoweredPlayPause");
	        musicPlay.CallStatic<String>("onSuperpoweredForeground");
	    }
	}
	
	void OnApplicationQuit()
	{
	    musicPlay.CallStatic<String>("onSuperpoweredDestroy");
    }
	
	public static string GetStreamingPath()
	{
        string streamingPath = Application.streamingAssetsPath + "/";
        streamingPath = "jar:file://" + Application.dataPath + "!/assets/";
        return streamingPath;
    }
	
	public static string GetPersistentPath()
	{
	    return Application.persistentDataPath + "/";
    }

	IEnumerator EditorLoadMusic (string path) {
        path = "file://" + path;
        WWW www = new WWW (path);
        yield return www;
        if (www.error != null) {
                Debug.Log (www.error);
                isReady = false;
        }else{
                AudioClip clip = www.GetAudioClip ();
                if (clip.loadState == AudioDataLoadState.Loaded) {
                        audioSource.clip = clip;
                        isReady = true;
                }else{
                        isReady = false;
                }
        }
	}

    IEnumerator _SmoothStop(float timer)
	{
	    float orignial = GetVolume();
	    float destination = 0.0f;
	    if (timer > 0.0f) {
	        float t = 0.0f;
	        // delta is fixed from the first frame's time. With timer 0.5 and a 0.02 frame, it
	        // steps 0.04 for 25 frames, and Lerp clamps any overshoot. A timer of zero or less
	        // skips straight to the end.
	        float delta = Time.deltaTime / timer;
	        while (t < 1.0f) {
	            t += delta;
	            SetVolume(
	                Mathf.Lerp(orignial, destination, t)
	            );
	            yield return null;
	        }
	    }

        // After the fade the music is paused, left at volume 0 and rewound to the start.
        PauseMusic();
        SetVolume(destination);
        instance.SetPosition(0.0f);
    }
    
    IEnumerator _SmoothPlay(float timer)
	{
		PlayMusic();
        float orignial = 0.0f;
        // Fades up to the volume that the music setting gives, as a song's start sets it.
        float destination = Configuration.instance.MusicIsOn() ? VOLUME : 0f;
	    if (timer > 0.0f) {
	        float t = 0.0f;
	        float delta = Time.deltaTime / timer;
	        while (t < 1.0f) {
	            t += delta;
	            SetVolume(
	                Mathf.Lerp(orignial, destination, t)
	            );
	            yield return null;
	        }
	    }
	
	    SetVolume(destination);
	}
}
