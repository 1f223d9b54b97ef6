/*
 * Holds the active language's strings as a dictionary from key to text, built from a CSV, and
 * answers lookups from the UI. The first instance builds the dictionary in Awake from
 * RemoteFilesData's language text and survives scene loads, while later copies destroy themselves.
 * GetDictionary can be called again with fresh CSV text, and each rebuild from a non-empty grid
 * raises OnLanguageChange so that subscribers refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LocalizationManager : MonoBehaviour {

    public static LocalizationManager instance;
    
    private Dictionary<string,string> localizedText;
    private bool isReady = false;
    string defaultLanguage = "English";
    string defaultKey = "Key";
    public List<string> supportedList;
    public delegate void LanguageChangeHandler();
    public event LanguageChangeHandler OnLanguageChange;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            GetDictionary(RemoteFilesData.GetLanguageData());
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public string GetLocalizedValue(string key)
    {
        string result = key;
        // A missing key falls back to the key with underscores turned to spaces, so
        // PURCHASE_SUCCESS becomes PURCHASE SUCCESS; before any dictionary exists, the key comes
        // back unchanged.
        if (localizedText != null)
        {
            if (localizedText.ContainsKey(key))
            {
                result = localizedText[key];
            }
            else
            {
                result = key.Replace("_", " ");
            }
        }       
            
        return result;
    }

    public bool GetIsReady()
    {
        return isReady;
    }

    public bool GetDictionary(string csvText,string langID ="")
    {
        string[,] grid = CSVReader.SplitCsvGrid(csvText, true);
        if (grid.Length > 0)
        {
            if(langID == string.Empty)
            {
                langID = Configuration.GetLanguageID();
            }
            // With no explicit or saved language, the device language is used, and generic Chinese
            // is mapped to ChineseSimplified.
            if (langID == string.Empty)
            {
                if (Application.systemLanguage == SystemLanguage.Chinese)
                {
                    langID = SystemLanguage.ChineseSimplified.ToString();
                }
                else
                {
                    langID = Application.systemLanguage.ToString();
                }
            }
            string id = defaultKey;
            localizedText = new Dictionary<string, string>();
            supportedList = new List<string>();

            int rowIdx = 0;
            int colIdx = 0;
            // The grid index of each supported language, since blank header cells are skipped.
            List<int> supportedIdx = new List<int>();
            // The code reads grid[i,0] as the header of column i. The Key column supplies the
            // dictionary keys, and every non-blank header counts as a language. For example, the
            // headers Key, English, blank, French give supportedList Key, English, French and
            // supportedIdx 0, 1, 3, so French maps to grid column 3.
            for(int i=0;i<grid.GetUpperBound(0);i++) {
                string header = grid[i,0].Trim();
                if (header != string.Empty)
                {
                    if (header == id)
                    { 
                        rowIdx = i;
                    }

                    supportedList.Add(header);
                    supportedIdx.Add(i);
                }
            }
            
            // An unknown language falls back to English. If English is missing too, the dictionary
            // stays empty, but isReady is still set and the event still fires.
            colIdx = supportedList.IndexOf(langID);
            if(colIdx < 0)
            {
                colIdx = supportedList.IndexOf(defaultLanguage);
            }

            if (rowIdx >= 0 && colIdx >= 0)
            {
                colIdx = supportedIdx[colIdx];
                for (int i = 0; i < grid.GetUpperBound(1); i++)
                {
                    if (grid[rowIdx, i] != string.Empty)
                    {
                        // Literal backslash-n sequences become line breaks. Each key must appear
                        // only once, because Add throws on a repeated key.
                        localizedText.Add(grid[rowIdx, i], grid[colIdx, i].Replace("\\n","\n"));
                    }
                }
            }

            isReady = true;
            if (OnLanguageChange != null)
            {
                OnLanguageChange();
            }                

            return true;
        }
        else
        {
            return false;
        }
            
    }    
}
