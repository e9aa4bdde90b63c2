/*
 * Turns pointer events into hooks for subclasses. A click calls Select; a press calls DragStart
 * and then, every frame until the left mouse button is released, UpdateDrag with the world
 * position. While the press is held, DragEnterUI and DragLeaveUI report when the pointer crosses
 * UI, and the release ends the drag with DragEnd. CanUse only gates new clicks and presses, so a
 * drag already in progress keeps running.
 */
using UnityEngine;

/// <summary>
/// Abstract class which handle basic interaction for list items 
/// </summary>
public abstract class ListItemAbstract : MonoBehaviour, UnityEngine.EventSystems.IPointerClickHandler, UnityEngine.EventSystems.IPointerDownHandler
{
    public bool OnUI { get { return onUI; } }
    public bool CanUse { get { return canUse; } set { canUse = value; } }

    private bool canUse = true;

    private bool inDrag;
    private bool onUI;
    protected bool isDragInLocker;

    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData e) {
        if (CanUse == true)
        {
            Select();
        }
    }

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData e)
    {
        if (CanUse == true)
        {
            inDrag = true;
            // onUI starts false, so if the first frame is over UI it fires DragEnterUI.
            onUI = false;
            DragStart();
        }
    }

    public abstract void Select ();

    public abstract void DragStart();

    void Update() {
        if (inDrag)
        {
            // ScreenToWorldPoint returns a Vector3, and assigning it to a Vector2 drops z.
            Vector2 pos = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);

            UpdateDrag(pos);

            if (!onUI && IsPointerOverUIObject())
            {
                onUI = true;
                DragEnterUI();
            }
            if (onUI && !IsPointerOverUIObject())
            {
                onUI = false;
                DragLeaveUI();
            }

            // On release, onUI is cleared without calling DragLeaveUI, so a release over UI gets
            // only DragEnd.
            if (Input.GetMouseButtonUp(0))
            {
                DragEnd();
                inDrag = false;
                onUI = false;
            }
        }
    }
    public abstract void UpdateDrag(Vector2 pWorldPosition);
    public abstract void DragEnd();
    public abstract void DragEnterUI();
    public abstract void DragLeaveUI();

    private bool IsPointerOverUIObject()
    {
        UnityEngine.EventSystems.PointerEventData eventDataCurrentPosition = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult> results = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
        // Any raycast hit from the current EventSystem at the mouse position counts as being over
        // UI, whatever object it belongs to.
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
