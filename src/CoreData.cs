/*
 * Keeps the first CoreData alive across scenes and destroys any later copy. Every value lives in
 * PlayerPrefs, so reads and writes go straight to storage. Per-song best score and stars are
 * stored under a prefix plus the song path, and a null song means the current song, looked up in
 * RemoteFilesData's list. Open balls and open themes are each one comma-separated id string that
 * starts from a single open id: 0 for balls and RemoteVariables.DefaultTheme for themes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player progress kept across scenes: diamonds, open and selected balls and themes, best score and
/// stars per song, and the current song, all in PlayerPrefs.
/// </summary>
public class CoreData : MonoBehaviour
{
    public static CoreData instance;
    /// <summary>
    /// One trail gradient per ball, indexed by ball id.
    /// </summary>
    public Gradient[] ballGradient;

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

    public int GetDiamonds()
    {
        return PlayerPrefs.GetInt("diamonds", 0);
    }

    public void SetDiamonds(int diamonds)
    {
        PlayerPrefs.SetInt("diamonds", diamonds);
    }

    public void IncreaseDiamonds(int amount)
    {
        // This reads, adds and writes back with no bound, so a negative amount spends diamonds and
        // the total can drop below zero.
        SetDiamonds(GetDiamonds() + amount);
    }

    /// <summary>
    /// The saved song, or the first song of the list when none is saved or it left the list.
    /// </summary>
    public Item GetCurrentSong()
    {
        Dictionary<string, Item> songs = RemoteFilesData.instance.songList;
        string path = PlayerPrefs.GetString("current_song");
        if (songs.ContainsKey(path))
        {
            return songs[path];
        }
        // The loop returns on the first value the dictionary enumerates, and an empty song list
        // gives null.
        foreach (Item item in songs.Values)
        {
            return item;
        }
        return null;
    }

    public static void SetCurrentSong(string path)
    {
        PlayerPrefs.SetString("current_song", path);
    }

    static string SongKey(string song)
    {
        // When song is null this needs instance set and a non-empty song list. For example, the
        // path "a.mp3" makes GetBestScore's key "bestscorea.mp3".
        return song ?? instance.GetCurrentSong().path;
    }

    public static int GetBestScore(string song = null)
    {
        return PlayerPrefs.GetInt("bestscore" + SongKey(song), 0);
    }

    public static void SetBestScore(int score, string song = null)
    {
        PlayerPrefs.SetInt("bestscore" + SongKey(song), score);
    }

    public static int GetBestStars(string song = null)
    {
        return PlayerPrefs.GetInt("beststars" + SongKey(song), 0);
    }

    public static void SetBestStars(int stars, string song = null)
    {
        PlayerPrefs.SetInt("beststars" + SongKey(song), stars);
    }

    #region Balls and themes
    // Open sets are saved as comma-separated ids, e.g. "0,3,6".
    static bool IsOpen(string key, int id, int openAtFirst)
    {
        // Commas on both ends make the match whole-id. The saved "0,13" becomes ",0,13,", so id 1
        // looks for ",1," and is not found. An unsaved or empty list counts as just the starting
        // id.
        string ids = "," + Configuration.GetSavedString(key, openAtFirst.ToString()) + ",";
        return ids.Contains("," + id + ",");
    }

    static void SetOpen(string key, int id, int openAtFirst)
    {
        if (!IsOpen(key, id, openAtFirst))
        {
            // The IsOpen check keeps ids from repeating. For example, opening ball 3 when nothing
            // is saved yet stores "0,3".
            PlayerPrefs.SetString(key, Configuration.GetSavedString(key, openAtFirst.ToString()) + "," + id);
        }
    }

    public static bool IsOpenBall(int id)
    {
        return IsOpen("balls", id, 0);
    }

    public static void SetOpenBall(int id)
    {
        SetOpen("balls", id, 0);
    }

    public static int GetSelectedBall()
    {
        return PlayerPrefs.GetInt("selected_ball", 0);
    }

    public static void SetSelectedBall(int id)
    {
        PlayerPrefs.SetInt("selected_ball", id);
    }

    public static bool IsOpenTheme(int id)
    {
        return IsOpen("themes", id, RemoteVariables.DefaultTheme);
    }

    public static void SetOpenTheme(int id)
    {
        SetOpen("themes", id, RemoteVariables.DefaultTheme);
    }

    public static int GetSelectedTheme()
    {
        return PlayerPrefs.GetInt("selected_theme", RemoteVariables.DefaultTheme);
    }

    public static void SetSelectedTheme(int id)
    {
        PlayerPrefs.SetInt("selected_theme", id);
    }
    #endregion
}
