/*
 * A dashboard menu shown inside the shared panel that SpecificContentMenuController slides in and
 * out. Showing the menu slides the panel in under this menu's title (a translation id); hiding it
 * slides the panel out and the menu goes inactive once the panel is gone.
 */
using UnityEngine;

public abstract class AbstractSpecificContentMenu : AbstractContentMenu
{
    // Translation id of the title written at the top of the shared panel.
    public string titleId;
    // The shared panel.
    public SpecificContentMenuController specificContentMenuController;

    // The specific menus call it from their own Start.
    protected void Start()
    {
    }

    public override void SetVisibility(bool pIsShown)
    {
        if (pIsShown)
        {
            this.specificContentMenuController.Title = this.titleId;
        }

        this.specificContentMenuController.SetVisibility(pIsShown);

        base.SetVisibility(pIsShown);
    }

    protected override float DelayHide
    {
        get { return this.specificContentMenuController.DelayHide; }
    }
}
