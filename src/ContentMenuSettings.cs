/*
 * Settings menu. On Start it marks the country button for the current language, shows the saved
 * reward frequency (levelsBetweenRewards) and sets the music toggle from the saved user. A
 * language change goes to both TranslationManager and AccountManager and updates the button
 * selection. The frequency and music handlers edit AccountManager.Instance.user and save at once.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class ContentMenuSettings : AbstractSpecificContentMenu
{
    public Toggle chkMusic;
    public Text penguinFrequencyLabel;

    /// <summary>
    /// Collected once in Start; SetCurrentLanguage loops over this same array.
    /// </summary>
    private CountryButton[] tabCountryButtons;

    private void Start()
    {
        base.Start();

        // Without the includeInactive argument, only buttons active at Start are collected.
        this.tabCountryButtons = GetComponentsInChildren<CountryButton>();
        foreach (CountryButton countryButton in this.tabCountryButtons)
        {
            bool isSelected = (countryButton.countryCode == TranslationManager.Instance.GetLanguageCode());
            countryButton.SetSelected(isSelected);
        }
        this.penguinFrequencyLabel.text = AccountManager.Instance.user.levelsBetweenRewards.ToString();
        // At or above the maximum, the label shows PENGUIN_FREQUENCY_MAX_REPRESENTATION instead of
        // the number.
        if (AccountManager.Instance.user.levelsBetweenRewards >= ContentMenuSettings.PENGUIN_FREQUENCY_MAX)
        {
            this.penguinFrequencyLabel.text = PENGUIN_FREQUENCY_MAX_REPRESENTATION;
        }

        if (AccountManager.Instance.user.penguinMusic)
        {
            this.chkMusic.isOn = true;
        }
        else
        {
            this.chkMusic.isOn = false;
        }
    }

    public override void SetVisibility(bool pIsShown)
    {
        base.SetVisibility(pIsShown);
    }

    public void SetCurrentLanguage(string pNewLanguageCode)
    {
        // Choosing the language already in use does nothing, so nothing is set or saved again.
        if (TranslationManager.Instance.GetLanguageCode() != pNewLanguageCode)
        {
            TranslationManager.Instance.SetLanguage(pNewLanguageCode, true);

            AccountManager.Instance.SetLanguage(pNewLanguageCode);

            foreach (CountryButton countryButton in this.tabCountryButtons)
            {
                countryButton.SetSelected(countryButton.countryCode == pNewLanguageCode);
            }
        }
    }

    public void OnPenguinMusicSettingPressed()
    {
        // Stores the negation of chkMusic.isOn as read at this moment, then saves.
        AccountManager.Instance.user.penguinMusic = !chkMusic.isOn;
        AccountManager.Instance.SaveUserData();
    }

    public void IncrementPenguinFrequency()
    {
        // Two steps. Below MAX-1 the value rises and is shown as a number. At MAX-1 it rises to
        // MAX and shows the maximum text. At MAX nothing happens. For example, with a MAX of 10: 8
        // becomes 9 and shows "9"; 9 becomes 10 and shows the maximum text.
        if (AccountManager.Instance.user.levelsBetweenRewards < ContentMenuSettings.PENGUIN_FREQUENCY_MAX - 1)
        {
            AccountManager.Instance.user.levelsBetweenRewards++;
            AccountManager.Instance.SaveUserData();
            this.penguinFrequencyLabel.text = AccountManager.Instance.user.levelsBetweenRewards.ToString();
        }
        else if (AccountManager.Instance.user.levelsBetweenRewards < ContentMenuSettings.PENGUIN_FREQUENCY_MAX)
        {
            AccountManager.Instance.user.levelsBetweenRewards++;
            AccountManager.Instance.SaveUserData();
            this.penguinFrequencyLabel.text = ContentMenuSettings.PENGUIN_FREQUENCY_MAX_REPRESENTATION;
        }
    }

    public void DecrementPenguinFrequency()
    {
        // Stops at PENGUIN_FREQUENCY_MIN; stepping down from MAX shows a plain number again.
        if (AccountManager.Instance.user.levelsBetweenRewards > ContentMenuSettings.PENGUIN_FREQUENCY_MIN)
        {
            AccountManager.Instance.user.levelsBetweenRewards--;
            AccountManager.Instance.SaveUserData();
            this.penguinFrequencyLabel.text = AccountManager.Instance.user.levelsBetweenRewards.ToString();
        }
    }

    public void OnMusicSettingPressed()
    {
        // Sets user.sound from the negated chkMusic state and saves.
        AccountManager.Instance.user.sound = !this.chkMusic.isOn;
        AccountManager.Instance.SaveUserData();
    }
}
