/*
 * Slides a UI element sideways over ten seconds. An iTween value tween calls MoveGuiElement every
 * update with the interpolated anchored position.
 */
using UnityEngine;
using System.Collections;

public class IcebergMovement : MonoBehaviour 
{
    private RectTransform icebergRectTransform;
    private float minHorizontalPosition;
    private float maxHorizontalPosition;
    private float minVerticalPosition;
    private float maxVerticalPosition;

    private Vector2 targetPosition;

	void Start () 
    {
        icebergRectTransform = GetComponent<RectTransform>();

        // The target is the transform's world position shifted by 1000 on x.
        targetPosition = icebergRectTransform.gameObject.transform.position;
        targetPosition.x += 1000;
        SlideIn();
	}

    public void SlideIn()
    {
        Hashtable parameter = iTween.Hash("from", icebergRectTransform.anchoredPosition, "to", targetPosition, "time", 10f, "onupdatetarget", gameObject, "onupdate", "MoveGuiElement");
        iTween.ValueTo(icebergRectTransform.gameObject, parameter);
    }

    /// <summary>
    /// iTween reaches this method through the "onupdate" name string, so the method name and that
    /// string must match.
    /// </summary>
    public void MoveGuiElement(Vector2 position)
    {
        icebergRectTransform.anchoredPosition = position;
    }
}
