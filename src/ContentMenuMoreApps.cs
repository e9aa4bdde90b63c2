using UnityEngine;

public class ContentMenuMoreApps : AbstractSpecificWebContentMenu
{
    private void Start()
    {
        base.Start();

        string language = TranslationManager.Instance.GetLanguageCode();

        string url = "https://www.edokiacademy.com/embed/catalog/" + language + "/Tallavan";

        this.url = url;
    }

    private void OnEnable()
    {
    }
}
