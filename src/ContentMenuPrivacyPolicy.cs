/*
 * Chooses the legal page address for a web content menu: French when the language code equals "fr"
 * ignoring case, English for every other language.
 */
using System;
using UnityEngine;

public class ContentMenuPrivacyPolicy : AbstractSpecificWebContentMenu
{
    private void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Runs on every enable, so a language change takes effect the next time the menu opens.
    /// </summary>
    private void OnEnable()
    {
        if (TranslationManager.Instance.GetLanguageCode().ToLower() == "fr")
        {
            this.url = "https://s3-eu-west-1.amazonaws.com/assets.brinenix.com/prod/legal-tallavan/legal-fr.html";
        }
        else
        {
            this.url = "https://s3-eu-west-1.amazonaws.com/assets.brinenix.com/prod/legal-tallavan/legal-en.html";
        }
    }
}
