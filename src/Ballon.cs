/*
 * A balloon decorating the dashboard. Show lets it rise from below to its place, after a short
 * random delay so the balloons do not move together; Hide lets it fly on upward and then puts it
 * away.
 */
using UnityEngine;

public class Ballon : MonoBehaviour
{
    // Local distance the balloon travels to come in and to go away.
    private const float riseDistance = 1200f;
    private const float showDuration = 1.5f;
    private const float hideDuration = 1f;
    private const float maxShowDelay = 0.5f;

    private Vector3 restPosition;
    private bool isInitialized;

    public void Show()
    {
        if (!this.isInitialized)
        {
            this.isInitialized = true;
            this.restPosition = this.transform.localPosition;
        }

        iTween.Stop(this.gameObject);
        this.gameObject.SetActive(true);
        this.transform.localPosition = this.restPosition + Vector3.down * riseDistance;

        if (!this.gameObject.activeInHierarchy)
        {
            this.transform.localPosition = this.restPosition;
            return;
        }

        iTween.MoveTo(this.gameObject, iTween.Hash(
            "position", this.restPosition,
            "time", showDuration,
            "delay", Random.Range(0f, maxShowDelay),
            "isLocal", true,
            "EaseType", iTween.EaseType.easeOutExpo));
    }

    public void Hide()
    {
        if (!this.isInitialized || !this.gameObject.activeInHierarchy)
        {
            this.gameObject.SetActive(false);
            return;
        }

        iTween.Stop(this.gameObject);
        iTween.MoveTo(this.gameObject, iTween.Hash(
            "position", this.restPosition + Vector3.up * riseDistance,
            "time", hideDuration,
            "isLocal", true,
            "EaseType", iTween.EaseType.linear,
            "oncomplete", "HideCompleted"));
    }

    private void HideCompleted()
    {
        this.gameObject.SetActive(false);
    }
}
