/*
 * Turns a touch into a click when the finger is released close to where it went down, then runs
 * the OnClicked hook and the OnClickComplete event in that order.
 */
using UnityEngine;

public class MultiTouchButton : MultiTouchObject
{
    public delegate void StatusUpdateOnClicked(GameObject obj);

    public event StatusUpdateOnClicked OnClickComplete;

    public void AddObserverOnClicked(StatusUpdateOnClicked methode)
    {
        OnClickComplete += methode.Invoke;
    }

    private Vector3 posOnTouchDown;

    private void Start()
    {
    }

    public override void OnTouchDown()
    {
        posOnTouchDown = ScreenPosition;
    }

    public override void OnTouchUp()
    {

        float tmpDist = Vector2.Distance(ScreenPosition, posOnTouchDown);

        // The tolerance is 5% of screen width, e.g. 54 px on a 1080-px-wide screen; a larger move
        // counts as a drag and produces no click.
        if (tmpDist <= Screen.width * 0.05f)
        {
            OnClicked();
            if (OnClickComplete != null)
            {
                OnClickComplete(gameObject);
            }
        }
    }

    protected virtual void OnClicked()
    {

    }
}
