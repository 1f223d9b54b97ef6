/*
 * Keeps the first instance alive across scenes and destroys any later copy. Each public Play
 * method hands its clip to Play, which needs Configuration.instance to be set.
 */
using UnityEngine;

/// <summary>
/// Plays the short sounds of the game on one AudioSource, only while sound is on.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource source;
    public AudioClip buy;
    public AudioClip checkPoint;
    public AudioClip coins;
    public AudioClip diamond;
    public AudioClip die;
    public AudioClip gameButton;
    public AudioClip gameCompleted;
    public AudioClip impactExtend;
    public AudioClip select;
    public AudioClip star;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Play(AudioClip clip)
    {
        // The sound setting is read from PlayerPrefs on each call, so a change applies from the
        // next sound.
        if (Configuration.instance.SoundIsOn())
        {
            // PlayOneShot leaves any sound already playing running, so quick calls overlap rather
            // than cut each other off.
            source.PlayOneShot(clip);
        }
    }

    public void PlayBuy() { Play(buy); }
    public void PlayCheckPoint() { Play(checkPoint); }
    public void PlayCoins() { Play(coins); }
    public void PlayDiamond() { Play(diamond); }
    public void PlayDie() { Play(die); }
    public void PlayGameButton() { Play(gameButton); }
    public void PlayGameCompleted() { Play(gameCompleted); }
    public void PlayImpactExtend() { Play(impactExtend); }
    public void PlaySelect() { Play(select); }
    public void PlayStar() { Play(star); }
}
