using System.Collections;
using UnityEngine;

/// <summary>
/// The home screen's background music, and the preview of a song through SuperpoweredSDK, played
/// from the local copy or else from the song server.
/// </summary>
public class GroundMusic : MonoBehaviour
{
    public AudioSource source;
    /// <summary>
    /// How long a preview may take to load before it is given up.
    /// </summary>
    private float loadTime = 10f;
    private Coroutine preview;

    void Start()
    {
        PlayMusic();
    }

    public void PlayMusic()
    {
        if (Configuration.instance.MusicIsOn())
        {
            source.Play();
        }
    }

    /// <summary>
    /// Stops the background music and any preview; with playGround the background music comes back.
    /// </summary>
    public void StopMusic(bool playGround)
    {
        StopPreview();
        source.Stop();
        if (playGround)
        {
            PlayMusic();
        }
    }

    public void PlayMusicOnline(string songID)
    {
        StopPreview();
        source.Stop();
        if (SongItem.loadingImg != null)
        {
            SongItem.loadingImg.SetActive(true);
        }
        preview = StartCoroutine(Preview(songID));
        AnalysticHelper.FireEvent(FIRE_EVENT.PreviewSong);
    }

    void StopPreview()
    {
        if (preview != null)
        {
            StopCoroutine(preview);
            preview = null;
        }
        SuperpoweredSDK.instance.PauseMusic();
        if (SongItem.loadingImg != null)
        {
            SongItem.loadingImg.SetActive(false);
        }
    }

    /// <summary>
    /// A song on the device, or bundled and copied first, plays from its local copy; any other
    /// streams from the song server.
    /// </summary>
    IEnumerator Preview(string songID)
    {
        string path = RemoteFilesData.RemotePath(songID);
        float startLoadTime = Time.time;
        if (!RemoteFilesData.instance.IsNewData(songID))
        {
            while (!RemoteFilesData.instance.loadedCurrentPath && Time.time - startLoadTime <= loadTime)
            {
                yield return null;
            }
            path = RemoteFilesData.LocalPath(songID);
        }
        SuperpoweredSDK.instance.LoadMusic(path, false, false);
        while (!SuperpoweredSDK.instance.IsReady())
        {
            if (Time.time - startLoadTime > loadTime)
            {
                SongItem.loadingImg.SetActive(false);
                Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("DOWNLOAD_FAILED"));
                yield break;
            }
            yield return null;
        }
        SuperpoweredSDK.instance.UpdateMusicLength();
        SuperpoweredSDK.instance.SetPosition(0);
        SuperpoweredSDK.instance.SetVolume(Configuration.instance.MusicIsOn() ? 1f : 0f);
        SuperpoweredSDK.instance.PlayMusic();
        SongItem.loadingImg.SetActive(false);
        preview = null;
    }
}
