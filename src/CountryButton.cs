/*
 * Saves a chosen country code to PlayerPrefs under "Country", passes it to the menu settings, and
 * fades its button to show selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountryButton : MonoBehaviour
{
    public ContentMenuSettings menuSettings;
    public string countryCode;
    private Button btnCountry;

    void Awake()
    {
        btnCountry = GetComponent<Button>();
    }

    public void SelectCountry()
    {
        PlayerPrefs.SetString("Country", countryCode);
        PlayerPrefs.Save();

        menuSettings.SetCurrentLanguage(countryCode);
    }
    public void SetSelected(bool pIsSelected)
    {
        // Alpha is 0.4 when unselected and 1.0 when selected; ColorBlock is a struct, so the
        // edited copy must be assigned back.
        float value = 0.4f;
        if (pIsSelected)
        {
            value = 1.0f;
        }
        ColorBlock colorBlock = btnCountry.colors;
        colorBlock.normalColor = new Color(1.0f, 1.0f, 1.0f, value);
        btnCountry.colors = colorBlock;
    }
}
