/*
 * Sets the web page on Start to a catalog address built from the current language code, after the
 * base setup has run; OnEnable does nothing.
 */
using UnityEngine;

public class ContentMenuMoreApps : AbstractSpecificWebContentMenu
{
    private void Start()
    {
        base.Start();

        string language = TranslationManager.Instance.GetLanguageCode();

        this.url = "https://www.edokiacademy.com/embed/catalog/" + language + "/Tallavan";
    }

    private void OnEnable()
    {
    }
}
