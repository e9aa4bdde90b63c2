/*
 * A specific menu whose content is a web page: each time it is shown, the page at url (set by the
 * subclass, in Start or OnEnable) is opened in the phone's browser.
 */
using UnityEngine;

public abstract class AbstractSpecificWebContentMenu : AbstractSpecificContentMenu
{
    protected string url;

    private bool openPage;

    public override void SetVisibility(bool pIsShown)
    {
        base.SetVisibility(pIsShown);

        // Opened on the next Update, once the subclass' Start has set the address.
        this.openPage = pIsShown;
    }

    protected void Update()
    {
        if (this.openPage)
        {
            this.openPage = false;

            if (!string.IsNullOrEmpty(this.url))
            {
                Application.OpenURL(this.url);
            }
        }
    }
}
