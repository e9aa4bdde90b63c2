/*
 * Loads a tab-separated table of interface texts from a Resources text asset and returns the text
 * in the selected language's column, falling back to the first column. The instance is built on
 * first access. Its constructor takes a language code from PlayerPrefs or the device language,
 * saves it, loads the table and selects the column without notifying listeners. Both SetLanguage
 * overloads store the code under the PlayerPrefs key "language", which AccountManager.LogOut also
 * reads, and raise OnLanguageChanged when asked to.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TranslationManager {


	private static TranslationManager _instance = null;

    #region Getter / Setters
    public static TranslationManager Instance {
		get { 
			if (_instance == null)
				_instance = new TranslationManager ();
			return _instance;
		}
	}
    #endregion

    #region DELEGATE
    public delegate void StatusUpdateLanguageChanged();
	public event StatusUpdateLanguageChanged OnLanguageChanged;
	public void AddLanguageChangedObserver(StatusUpdateLanguageChanged methode) {
		OnLanguageChanged += methode;
	}
	public void RemoveLanguageChangedObserver(StatusUpdateLanguageChanged methode) {
		OnLanguageChanged -= methode;
	}
    #endregion

    #region VARIABLES
	/// <summary>
	/// Codes from the header row with its first cell dropped, so index k lines up with
	/// tabTraductions[k] of every entry.
	/// </summary>
	private string[] tabLanguages;
    private class TraductionItem
	{
		public string textId;
        public string[] tabTraductions;
    }
    private List<TraductionItem> lstTranslationItems;
   
    /// <summary>
    /// Stays 0, the first column, when the chosen code is not found in the header.
    /// </summary>
    private int currentLangIndex;
    private string currentLangCode;
    #endregion


    private TranslationManager ()
    {
		string languageCode = string.Empty;

        // The device language is used only when no code has been saved. Any unlisted language
        // gives "en", and the code is not checked against the table.
        if (PlayerPrefs.HasKey("language")) {
			languageCode = PlayerPrefs.GetString ("language");
		} else {
			if (Application.systemLanguage == SystemLanguage.English)
            {
                languageCode = "en";
            }
            else if (Application.systemLanguage == SystemLanguage.French)
            {
                languageCode = "fr";
            }
            else if (Application.systemLanguage == SystemLanguage.Chinese)
            {
                languageCode = "zh";
            }
            else if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                languageCode = "zh";
            }
            else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                languageCode = "zh";
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                languageCode = "es";
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese)
            {
                languageCode = "pt";
            }
            else if (Application.systemLanguage == SystemLanguage.Italian)
            {
                languageCode = "it";
            }
            else if (Application.systemLanguage == SystemLanguage.German)
            {
                languageCode = "de";
            }
            else if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                languageCode = "ja";
            }
            else if (Application.systemLanguage == SystemLanguage.Korean)
            {
                languageCode = "ko";
            }
            else if (Application.systemLanguage == SystemLanguage.Turkish)
            {
                languageCode = "tr";
            }
            else if (Application.systemLanguage == SystemLanguage.Dutch)
            {
                languageCode = "nl";
            }
            else if (Application.systemLanguage == SystemLanguage.Russian)
            {
                languageCode = "ru";
            }
            else if (Application.systemLanguage == SystemLanguage.Swedish)
            {
                languageCode = "sv";
            }
            else {
				languageCode = "en";
			}
			PlayerPrefs.SetString ("Country", languageCode);
		    PlayerPrefs.SetString ("language", languageCode);
		}
		// Fills "Country" from the saved language when an earlier run stored only "language".
		if (!PlayerPrefs.HasKey ("Country")) {
			PlayerPrefs.SetString ("Country", languageCode);
		}
		PlayerPrefs.Save ();
		Load ();
		SetLanguage (languageCode, false);
    }
		
    #region Get/Set values
    public void Load ()
	{
		TextAsset translationFile = Resources.Load ("Translations") as TextAsset;
		string data = translationFile.text;
		string[] lines = data.Split ('\n');
		int i = 0;
		lstTranslationItems = new List<TraductionItem> ();

		foreach (string line in lines) {
			if (i == 2) {
				List<string> tabLangTemp = new List<string> ();
				tabLanguages = line.Split ('\t');
			
				for (int k = 1; k < tabLanguages.Length; k++) {
					tabLangTemp.Add (tabLanguages [k]);
				}
				tabLanguages = tabLangTemp.ToArray ();
            }
			if (i > 2) {
				string[] texts = line.Split ('\t');
				TraductionItem item = new TraductionItem ();
				item.textId = texts [0];
				List<string> tabTradTemp = new List<string> ();
				for (int j = 1; j < texts.Length; j++) {
					tabTradTemp.Add (texts [j]);
				}
				item.tabTraductions = tabTradTemp.ToArray ();
				lstTranslationItems.Add (item);
			}
            i++;
        }
	}
	/// <summary>
	/// Scans the list for the first matching id. An empty or missing cell for the current column
	/// falls back to column 0. Example: at index 1, the entry {"Play",""} returns "Play". An
	/// unknown id returns the fixed not-found text.
	/// </summary>
	public string Translate (string pTextId)
	{
		foreach (TraductionItem item in lstTranslationItems) {
			if (item.textId == pTextId) {
				if (item.tabTraductions.Length > currentLangIndex && item.tabTraductions [currentLangIndex] != string.Empty)
					return item.tabTraductions [currentLangIndex];
				else if (item.tabTraductions.Length >= 1)
					return item.tabTraductions [0];
			}
		}
        return "[Translation not found]";
	}
	/// <summary>
	/// An unknown code is still stored and saved, but currentLangIndex keeps its previous value.
	/// </summary>
	public void SetLanguage (string pLanguageCode, bool pTriggerListeners = true)
	{
		currentLangCode = pLanguageCode;
		int index = 0;
		foreach (string langCode in tabLanguages) {
			if (pLanguageCode == langCode) {
				currentLangIndex = index;
				break;
			}
			index++;
		}
		PlayerPrefs.SetString ("language", currentLangCode);
		PlayerPrefs.Save ();
		if (OnLanguageChanged != null && pTriggerListeners) {
			OnLanguageChanged ();
		}
    }
	/// <summary>
	/// The index must lie within tabLanguages, otherwise the array access throws before anything is
	/// stored.
	/// </summary>
	public void SetLanguage (int pLanguageIndex, bool pTriggerListeners = true)
	{
		currentLangCode = tabLanguages [pLanguageIndex];
		currentLangIndex = pLanguageIndex;
		PlayerPrefs.SetString ("language", currentLangCode);
		PlayerPrefs.Save ();
		if (OnLanguageChanged != null && pTriggerListeners) {
			OnLanguageChanged ();
		}
    }

	public string GetLanguageCode ()
	{
		return currentLangCode;
	}
	public int GetLanguageIndex ()
	{
		return currentLangIndex;
	}

	#endregion
}
