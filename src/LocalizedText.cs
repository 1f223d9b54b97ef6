/*
 * Keeps a UI Text showing the localized string for its key, setting it in Awake and again whenever
 * LocalizationManager raises OnLanguageChange.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour {
    
    public string key;
    private Text text;
    private LocalizationManager.LanguageChangeHandler handler;

    private void Awake()
    {
        text = GetComponent<Text>();
        // If no manager exists at Awake, the component neither subscribes nor sets its text.
        if(LocalizationManager.instance != null)
        {
            Subscribe(LocalizationManager.instance);
            LanguageHasChanged();
        }
    }

    private void LanguageHasChanged()
    {
        text.text = LocalizationManager.instance.GetLocalizedValue(key);
    }

    public void Subscribe(LocalizationManager localizationManager)
    {
        handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
        localizationManager.OnLanguageChange += handler;
    }
    private void OnDestroy()
    {
        // The manager outlives scenes, so unsubscribing stops it from calling into destroyed
        // components.
        if (LocalizationManager.instance != null)
        {
            LocalizationManager.instance.OnLanguageChange -= handler;
        }            
    }
}
