/*
 * Fetches the song config CSV, the localization CSV and song mp3 files from remote paths, caches
 * them under the persistent data path, and falls back to cached or bundled copies. Awake starts
 * the config download. Later refreshes of the config and the language file first make a blocking
 * HEAD request for Last-Modified, and download only when the server's value differs from the one
 * saved in PlayerPrefs. Songs are checked with IsNewData and fetched with PrepareRemoteData. The
 * song download is tracked in the shared www field for GetProgress and GetError, and
 * loadedCurrentPath turns true once a song file is on disk.
 */
using System;
using System.IO;
using System.Net;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RemoteFilesData : MonoBehaviour
{
    #region Variables
    public const string languageFileName = "localization.csv";
    public const string configFileName = "songconfig.csv";
    /// <summary>
    /// Songs shipped in streaming assets, which IsNewData copies locally instead of downloading.
    /// </summary>
    string[] alreadySongs = new string[] { "abcplayground.mp3", "TrapHipHop.mp3", "Timeflies.mp3", "SunnyDay_Electrojam.mp3" };
    public static RemoteFilesData instance;

    /// <summary>
    /// Only the mp3 download is stored here, because DownloadCSVData uses its own local variable.
    /// Progress and errors therefore reflect songs only.
    /// </summary>
    WWW www;
    public bool loadedCurrentPath;
    public Dictionary<string, Item> songList;
    #endregion
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            songList = new Dictionary<string, Item>();
            StartCoroutine(DownloadCSVData(configFileName));
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public bool IsReady()
    {
        return songList.Count > 0 && RemoteVariables.loaded;
    }

    /// <summary>
    /// True means the caller must download the song. A cached file returns false at once with
    /// loadedCurrentPath true. A bundled song returns false while an asynchronous copy runs, and
    /// the flag turns true only when that copy is written.
    /// </summary>
    public bool IsNewData(string song)
    {
        loadedCurrentPath = false;
        if (File.Exists(LocalPath(song)))
        {
            loadedCurrentPath = true;
            return false;
        }
        else
        {
            for (int i = 0; i < alreadySongs.Length; i++)
            {
                if (song == alreadySongs[i])
                {
                    StartCoroutine(CopyFileStreaming(song));
                    return false;
                }
            }
        }       

        return true;
    }

    #region Download File
    public void PrepareRemoteData(string song)
    {
        StartCoroutine(DownloadMp3Data(song));
    }

    IEnumerator DownloadMp3Data(string song)
    {
        // Disposing the previous request keeps a single tracked download, so starting a second
        // song abandons the first.
        if (www != null)
        {
            www.Dispose();
        }
        www = new WWW(RemotePath(song));
        yield return www;

        // On failure nothing is saved, and loadedCurrentPath keeps the false value that IsNewData
        // set.
        if (www.error == null)
        {
            SaveFileBinary(www.bytes, song);
        }
    }
    IEnumerator DownloadCSVData(string fileName)
    {
        WWW www = new WWW(RemotePath(fileName));
        yield return www;
        if (fileName == configFileName)
        {
            if (www.error == null && www.isDone)
            {
                var configs = CSVReader.GetConfig(www.text);
                // An empty parse keeps the current list and skips caching, so a bad download never
                // replaces the saved file or its date.
                if (configs.Count > 0)
                {
                    songList = configs;
                    SaveFile(www.text, fileName);
                    SaveModifiedDate(www, fileName);
                }
            }
        }
        else if (fileName == languageFileName)
        {
            if (www.error == null && www.isDone)
            {
                // The file is cached only if the manager parsed a non-empty grid from it.
                if (LocalizationManager.instance.GetDictionary(www.text) == true)
                {
                    SaveFile(www.text, fileName);
                    SaveModifiedDate(www, fileName);
                }
            }
        }
        // If the config still has no songs, for example after a failed download at startup, the
        // cached or bundled copy is loaded.
        if (songList.Count == 0)
        {
            LoadCSVData(configFileName);
        }

    }

    #endregion
    public float GetProgress()
    {
        if (www != null)
        {
            return www.progress;
        }
        else
        {
            return 0;
        }
    }

    public string GetError()
    {
        if (www != null)
        {
            return www.error;
        }
        else
        {
            return null;
        }
    }

    #region CSV file
    public void DownloadConfigFile()
    {
        // A non-null date means the server copy changed or was never saved; null means the local
        // copy is loaded.
        string modifiedDate = GetModifiedDate(configFileName);
        if (modifiedDate != null)
        {
            StartCoroutine(DownloadCSVData(configFileName));
        }
        else
        {
            LoadCSVData(configFileName);
        }
    }
    private string GetModifiedDate(string fileName)
    {
        try
        {
            // GetResponse blocks the calling thread until the HEAD reply arrives.
            WebRequest webRequest = WebRequest.Create(RemotePath(fileName));
            webRequest.Method = "HEAD";

            string lastModified = null;
            using (WebResponse webResponse = webRequest.GetResponse())
            {
                lastModified = webResponse.Headers.Get("Last-Modified");
            }

            string savedLastModified = PlayerPrefs.GetString("Last-Modified-" + fileName);
            // PlayerPrefs returns an empty string when nothing was saved, so the first check
            // yields the server value. For example, saved X and server X gives null, while saved X
            // and server Y gives Y.
            if (savedLastModified != lastModified || savedLastModified == string.Empty)
            {
                return lastModified;
            }
            else
            {
                return null;
            }

        }
        catch (Exception e)
        {
            // Any network error also ends in null, which callers treat as no change.
            print(e);
        }
        return null;
    }
    /// <summary>
    /// Keeps the Last-Modified of a cached file, which GetModifiedDate compares with the server's.
    /// </summary>
    void SaveModifiedDate(WWW www, string fileName)
    {
        string lastModified;
        if (www.responseHeaders.TryGetValue("Last-Modified", out lastModified))
        {
            PlayerPrefs.SetString("Last-Modified-" + fileName, lastModified);
        }
    }

    public static string GetFileName(int level)
    {
        return level.ToString();
    }

    #endregion
    #region Checking File
    void SaveFile(string data, string fileName)
    {
        try
        {
            FileInfo fileInfo = new FileInfo(LocalPath(fileName));
            StreamWriter writer;
            // An existing file is deleted first so that the new text fully replaces it.
            if (!fileInfo.Exists)
            {
                writer = fileInfo.CreateText();
            }
            else
            {
                fileInfo.Delete();
                writer = fileInfo.CreateText();
            }

            writer.Write(data);
            writer.Close();
        }
        catch (Exception e)
        {
            // Failures are shown to the player through the message popup instead of being thrown.
            Util.ShowMessage(e.Message);
        }
    }

    void SaveFileBinary(byte[] data, string fileName)
    {
        try
        {
            FileInfo fileInfo = new FileInfo(LocalPath(fileName));
            BinaryWriter writer = new BinaryWriter(fileInfo.OpenWrite());

            writer.Write(data);
            writer.Close();
            // loadedCurrentPath reports whether the last song write succeeded.
            loadedCurrentPath = true;
        }
        catch (Exception e)
        {
            SceneFader.instance.SetError(e.Message);
            loadedCurrentPath = false;
        }
    }

    static string LoadFile(string fileName)
    {
        // An empty string means there is no cached file, and LoadCSVData uses that to fall back.
        string data = string.Empty;
        string path = LocalPath(fileName);
        if (File.Exists(path))
        {
            StreamReader reader = File.OpenText(path);
            data = reader.ReadToEnd();
            reader.Close();
        }

        return data;
    }
    static byte[] LoadFileBinary(string fileName)
    {
        byte[] data = null;
        string path = LocalPath(fileName);
        if (File.Exists(path))
        {
            using (FileStream fs = File.OpenRead(path))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    data = reader.ReadBytes((int)fs.Length);
                }
            }
        }

        return data;
    }

    public void LoadCSVData(string fileName)
    {        
        var data = LoadFile(fileName);
        // With no cache, the bundled TextAsset at Resources/Sound/songconfig is used.
        if (data == string.Empty)
        {
            TextAsset textA = Resources.Load("Sound/" + configFileName.Replace(".csv", string.Empty)) as TextAsset;
            data = textA.text;
        }

        if (fileName == configFileName)
        {
            var configs = CSVReader.GetConfig(data);
            if (configs.Count > 0)
            {
                songList = configs;
            }
        }
    }
    #endregion

    #region Language Function
    public void UpdateLanguage()
    {
        var modifiedDate = GetModifiedDate(languageFileName);
        if (modifiedDate != null)
        {
            StartCoroutine(DownloadCSVData(languageFileName));
        }
        else
        {
            // The server copy has not changed, so the dictionary is rebuilt from the cached or
            // bundled CSV.
            LocalizationManager.instance.GetDictionary(GetLanguageData());
        }
    }

    public static string GetLanguageData()
    {
        // A language file downloaded from the server wins over the bundled one.
        string data = LoadFile(languageFileName);
        if (data != string.Empty)
        {
            return data;
        }
        // The bundled fallback is the localization TextAsset at the Resources root.
        TextAsset textA = Resources.Load(languageFileName.Replace(".csv", string.Empty)) as TextAsset;
        return textA.text;
    }
    #endregion
    public static string RemotePath(string fileName) {
        if (fileName == configFileName)
        {
            return RemoteVariables.ConfigPath;
        }
        else if (fileName == languageFileName)
        {
            // The language file sits beside the config on the server: a config path ending in
            // songconfig.csv becomes the same folder plus localization.csv.
            return RemoteVariables.ConfigPath.Replace(configFileName, "") + languageFileName;
        }

        // Any other name, such as an mp3, resolves under RemoteVariables.DataPath.
        return RemoteVariables.DataPath + fileName;
    }

    public static void DeleteLocalFile(string fileName)
    {
        string path = LocalPath(fileName);
        if (File.Exists(path))
        {
            File.Delete(path);
        } 
    }

    public static string LocalPath(string fileName)
    {        
        return Application.persistentDataPath + "/" + fileName;
    }
    
    public static string StreamingURL()
    {
        string result = "file://" + Application.streamingAssetsPath + "/";
        result = "jar:file://" + Application.dataPath + "!/assets/"; //for Android 
        return result;
    }

     IEnumerator CopyFileStreaming(string fileName)
    {
        WWW www = new WWW(StreamingURL() + fileName);
        yield return www;
        if (www.error == null)
        {
            // Writing the copy to the persistent path lets later IsNewData calls find it cached.
            SaveFileBinary(www.bytes, fileName);
        }
    }
}
