/*
 * A menu of the parents' dashboard, shown and hidden by DashboardController.SetCurrentMenu. Shown,
 * its object is active; hidden, it stays active for DelayHide seconds so that what it slides or
 * fades out can finish, then goes inactive (unless it was shown again meanwhile).
 */
using System.Collections;
using UnityEngine;

public abstract class AbstractContentMenu : MonoBehaviour
{
    // Seconds the menu stays up after being hidden: the time its panels take to slide out.
    private const float delayHide = 1f;

    private int visibilityCount;

    /// <summary>
    /// Set the active/inactive state of the View
    /// This method is to be overriden by specific Content Menu
    /// </summary>
    /// <param name="pIsShown">Flag indicate the new State of the menu View</param>
    public virtual void SetVisibility(bool pIsShown)
    {
        this.visibilityCount++;

        if (pIsShown)
        {
            this.gameObject.SetActive(true);
        }
        else if (this.gameObject.activeInHierarchy && this.DelayHide > 0f)
        {
            StartCoroutine(this.HideAfterDelay(this.visibilityCount));
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    protected virtual float DelayHide
    {
        get { return delayHide; }
    }

    private IEnumerator HideAfterDelay(int pVisibilityCount)
    {
        yield return new WaitForSeconds(this.DelayHide);

        if (pVisibilityCount == this.visibilityCount)
        {
            this.gameObject.SetActive(false);
        }
    }
}
