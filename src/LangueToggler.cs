/*
 * Runs a two-language toggle button that shows a flag. The language pair comes from the stored
 * Country preference: "en" pairs with French, and any other code pairs with English. Each press
 * switches TranslationManager to the other language of the pair and updates the flag. The pair is
 * also rebuilt whenever the translation manager reports a language change, until OnDestroy removes
 * that observer.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangueToggler : MonoBehaviour
{
    public Image currentLanguageImage;
    public Image currentLanguageImageShadow;

    /// <summary>
    /// Flag and shadow arrays are indexed in parallel, so they need the same order and at least 21
    /// entries, because index 20 is used.
    /// </summary>
    public Sprite[] flagImage;
    public Sprite[] flagShadowImage;

    private string mainLanguage;
    private string secondaryLanguage;

    // Use this for initialization
    void Start()
    {
        TranslationManager.Instance.AddLanguageChangedObserver(SetLangueToggleButton);
        SetLangueToggleButton();
    }

    public void ToggleLanguage()
    {
        // If the current language is anything other than the main one, a press selects the main
        // one.
        if (TranslationManager.Instance.GetLanguageCode() == mainLanguage)
        {
            TranslationManager.Instance.SetLanguage(secondaryLanguage, true);
        }
        else
        {
            TranslationManager.Instance.SetLanguage(mainLanguage, true);
        }

        SetFlag();
    }

    private void SetLangueToggleButton()
    {
        string localisedLanguage = PlayerPrefs.GetString("Country");

        // For example, "en" gives main "en" and secondary "fr", and "de" gives main "de" and
        // secondary "en".
        if (localisedLanguage == "en")
        {
            secondaryLanguage = "fr";
            mainLanguage = "en";
        }
        else
        {
            secondaryLanguage = "en";
            mainLanguage = localisedLanguage;
        }

        SetFlag();
    }

    private void SetFlag()
    {
        // While English is active, the flag shows the other language of the pair. While any other
        // language is active, it shows index 0.
        if (TranslationManager.Instance.GetLanguageCode() == "en")
        {
            // French is checked first, so the pair en/fr shows index 1. A main code missing from
            // this list leaves the previous sprites unchanged.
            if (mainLanguage == "fr" || secondaryLanguage == "fr")
            {
                currentLanguageImage.sprite = flagImage[1];
                currentLanguageImageShadow.sprite = flagShadowImage[1];
            }
            else if (mainLanguage == "zh")
            {
                currentLanguageImage.sprite = flagImage[17];
                currentLanguageImageShadow.sprite = flagShadowImage[17];
            }
            else if (mainLanguage == "de")
            {
                currentLanguageImage.sprite = flagImage[7];
                currentLanguageImageShadow.sprite = flagShadowImage[7];
            }
            else if (mainLanguage == "es")
            {
                currentLanguageImage.sprite = flagImage[2];
                currentLanguageImageShadow.sprite = flagShadowImage[2];
            }
            else if (mainLanguage == "it")
            {
                currentLanguageImage.sprite = flagImage[6];
                currentLanguageImageShadow.sprite = flagShadowImage[6];
            }
            else if (mainLanguage == "ja")
            {
                currentLanguageImage.sprite = flagImage[20];
                currentLanguageImageShadow.sprite = flagShadowImage[20];
            }
            else if (mainLanguage == "ko")
            {
                currentLanguageImage.sprite = flagImage[19];
                currentLanguageImageShadow.sprite = flagShadowImage[19];
            }
            else if (mainLanguage == "nl")
            {
                currentLanguageImage.sprite = flagImage[10];
                currentLanguageImageShadow.sprite = flagShadowImage[10];
            }
            else if (mainLanguage == "pt")
            {
                currentLanguageImage.sprite = flagImage[4];
                currentLanguageImageShadow.sprite = flagShadowImage[4];
            }
            else if (mainLanguage == "ru")
            {
                currentLanguageImage.sprite = flagImage[8];
                currentLanguageImageShadow.sprite = flagShadowImage[8];
            }
            else if (mainLanguage == "sv")
            {
                currentLanguageImage.sprite = flagImage[15];
                currentLanguageImageShadow.sprite = flagShadowImage[15];
            }
            else if (mainLanguage == "tr")
            {
                currentLanguageImage.sprite = flagImage[9];
                currentLanguageImageShadow.sprite = flagShadowImage[9];
            }
        }
        else
        {
            currentLanguageImage.sprite = flagImage[0];
            currentLanguageImageShadow.sprite = flagShadowImage[0];
        }
    }

    private void OnDestroy()
    {
        TranslationManager.Instance.RemoveLanguageChangedObserver(SetLangueToggleButton);
    }
}
