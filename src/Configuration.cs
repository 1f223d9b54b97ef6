using System;
using UnityEngine;

/// <summary>
/// Settings kept in PlayerPrefs: no-ads, sound, music, language, the intro and wrong-play flags,
/// the daily gift and the saved type of each song.
/// </summary>
public class Configuration : MonoBehaviour
{
    public static Configuration instance;
    public AnimationCurve defaultCurve;
    public int isNoAds;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            isNoAds = PlayerPrefs.GetInt("noads", 0);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void AddNoAds()
    {
        isNoAds = 1;
        PlayerPrefs.SetInt("noads", 1);
    }

    public bool SoundIsOn()
    {
        return PlayerPrefs.GetInt("sound", 1) == 1;
    }

    public void SetSoundOn()
    {
        PlayerPrefs.SetInt("sound", 1);
    }

    public void SetSoundOff()
    {
        PlayerPrefs.SetInt("sound", 0);
    }

    public bool MusicIsOn()
    {
        return PlayerPrefs.GetInt("music", 1) == 1;
    }

    public void SetMusicOn()
    {
        PlayerPrefs.SetInt("music", 1);
    }

    public void SetMusicOff()
    {
        PlayerPrefs.SetInt("music", 0);
    }

    /// <summary>
    /// Empty until a language is chosen, so the system language is used.
    /// </summary>
    public static string GetLanguageID()
    {
        return PlayerPrefs.GetString("language", string.Empty);
    }

    public static void SetLanguageID(string language)
    {
        PlayerPrefs.SetString("language", language);
    }

    public static bool IntroIsOn()
    {
        return PlayerPrefs.GetInt("intro", 1) == 1;
    }

    public static void SetIntroOff()
    {
        PlayerPrefs.SetInt("intro", 0);
    }

    /// <summary>
    /// "" before the tip was ever shown, "ON" while it applies, "OFF" once fixed.
    /// </summary>
    public static string GetWrongPlay()
    {
        return PlayerPrefs.GetString("wrong_play", string.Empty);
    }

    public static void SetWrongPlay(string value)
    {
        PlayerPrefs.SetString("wrong_play", value);
    }

    /// <summary>
    /// Before the first claim the last claimed day is -1 and its date yesterday, so day 0 is offered.
    /// </summary>
    public static int GetDailyGiftNumber()
    {
        return PlayerPrefs.GetInt("dailygift_number", -1);
    }

    public static string GetDailyGiftDate()
    {
        return GetSavedString("dailygift_date", DateTime.Now.AddDays(-1).ToString());
    }

    public static void SetDailyGift(int number, string date)
    {
        PlayerPrefs.SetInt("dailygift_number", number);
        PlayerPrefs.SetString("dailygift_date", date);
    }

    /// <summary>
    /// The type saved under the song's path, else the config's type name.
    /// </summary>
    public static SONGTYPE GetSongType(string path, string defaultType)
    {
        return (SONGTYPE)Enum.Parse(typeof(SONGTYPE), GetSavedString(path, defaultType));
    }

    /// <summary>
    /// The string saved under the key, else the default. A restored backup holds "" for a key that
    /// was never set, so a saved empty string counts as not set.
    /// </summary>
    public static string GetSavedString(string key, string defaultValue)
    {
        string value = PlayerPrefs.GetString(key, defaultValue);
        return value == string.Empty ? defaultValue : value;
    }

    public static void SetOpenSong(string path)
    {
        PlayerPrefs.SetString(path, SONGTYPE.OPEN.ToString());
    }
}
