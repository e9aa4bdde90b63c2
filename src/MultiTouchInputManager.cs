/*
 * Finds which MultiTouchObject each finger or the mouse lands on and hands the touch to it;
 * touchedObjects maps finger ids, with -1 for the mouse, to the claimed game object. Update routes
 * to the touchscreen or mouse path, each calling TouchDown on a new press and TouchMove while
 * held. TouchDown raycasts 3D and 2D colliders and picks one object by renderer sorting order,
 * then TryAddNewTouch records it and calls NewTouch, after which the object polls its own finger.
 * Subclasses can react to presses that no object claimed through the two virtual hooks.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiTouchInputManager : MonoBehaviour
{
    /// <summary>
    /// Holds at most one object per finger id, and TryAddNewTouch also keeps a game object from
    /// being recorded under two ids.
    /// </summary>
    public Dictionary<int, GameObject> touchedObjects = new Dictionary<int, GameObject>();
    
    public bool support2DColliders;
    public bool support3DColliders;

    public bool convertCoordinates;

    public GameObject perspectiveTouchPlane;
    public float perspectiveTouchOffset;

    private Camera currentCamera;

    private bool hasTouchscreen;

    private bool touchesDisabled;

    protected virtual void Start()
    {
        // WA For iOS, because hasTouchScreen doesn't return true on 5S
        hasTouchscreen = SystemInfo.deviceType != DeviceType.Desktop && Application.platform != RuntimePlatform.WebGLPlayer;

        // Start assigns the main camera, so a SetCamera call made before Start runs is
        // overwritten.
        currentCamera = Camera.main;
    }

    public void SetCamera(Camera newCamera)
    {
        currentCamera = newCamera;
    }

    public void EnableAllTouches()
    {
        touchesDisabled = false;
    }

    public void DisableAllTouches()
    {
        // Only stops new presses from being routed; objects already pressed keep polling Input in
        // their own Update until release.
        touchesDisabled = true;
    }

    public GameObject GetTouchedObject(int touchId)
    {
        // Returns null for a finger id that has no claimed object.
        return touchedObjects.ContainsKey(touchId) ? touchedObjects[touchId] : null;
    }

    protected void Update()
    {
        if (touchesDisabled)
        {
            return;
        }

        // Devices detected as desktop, or running under WebGL, take the mouse path even if they
        // also have a touchscreen.
        if (hasTouchscreen)
        {
            UpdateTouchScreen();
        }
        else
        {
            UpdateMouse();
        }
    }

    private void UpdateTouchScreen()
    {
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);

                if (touch.phase == TouchPhase.Began)
                {
                    TouchDown(touch.position, touch.fingerId);
                }

                if (touch.phase == TouchPhase.Moved)
                {
                    TouchMove(touch.position, touch.fingerId);

                    Vector3 screenPos;

                    if (convertCoordinates)
                    {
                        screenPos = ConvertToXZCoordinate(touch.position);
                    }
                    else
                    {
                        screenPos = touch.position;
                    }

                    Vector3 t = currentCamera.ScreenToWorldPoint(screenPos);
                    t.y = 0;
                }
            }
        }
        else
        {
            // With no finger on the screen every mapping is dropped; an ended touch is not
            // otherwise removed on its own, and TouchDown clears a stale id when the finger is
            // reused.
            touchedObjects.Clear();
        }
    }

    private void UpdateMouse()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The mouse always uses finger id -1, which MultiTouchObject treats as a request to
            // poll the mouse button instead of Input.touches.
            TouchDown(Input.mousePosition, -1);
        }

        if (Input.GetMouseButton(0))
        {

            // GetMouseButton is also true on the press frame, so TouchMove runs right after
            // TouchDown.
            TouchMove(Input.mousePosition, -1);

            Vector3 screenPos = Input.mousePosition;
            if (!currentCamera.orthographic && (perspectiveTouchPlane != null))
            {
                screenPos.z = Mathf.Abs(perspectiveTouchPlane.transform.position.y - currentCamera.transform.position.y) + perspectiveTouchOffset;
            }

            Vector3 t = currentCamera.ScreenToWorldPoint(screenPos);
            t.y = 0;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            //For this simplification, we always clear all touches when there is no more touch, to avoid buggy cases
            touchedObjects.Clear();
        }
    }

    private void TouchDown(Vector2 pScreenPos, int pFingerId)
    {
        // A finger going down is a new touch: what it touched before is over.
        touchedObjects.Remove(pFingerId);
        MultiTouchObject foundObject = null;
        // Sorting order of the 3D hit's renderer, taken from the collider's transform or else its
        // children; it stays 0 when no renderer is found.
        int maxSortingOrder = 0;
        
        if (support3DColliders)
        {
            RaycastHit hit;
            Ray ray = currentCamera.ScreenPointToRay(pScreenPos);
            
            // Only the nearest 3D collider within 100 units is considered, and OtherTouchDown3D is
            // called whether or not anything was hit.
            if (Physics.Raycast(ray, out hit, 100))
            {
                foundObject = hit.transform.GetComponent<MultiTouchObject>();

                Renderer r = hit.collider.transform.GetComponent<Renderer>();
                if (r == null)
                {
                    r = hit.collider.transform.GetComponentInChildren<Renderer>();
                }

                if (r != null)
                {
                    maxSortingOrder = r.sortingOrder;
                }
            }

            OtherTouchDown3D(pScreenPos, pFingerId);
        }

        if (support2DColliders)
        {
            Ray ray = currentCamera.ScreenPointToRay(pScreenPos);

            var hits = Physics2D.GetRayIntersectionAll(ray);
            
            // Orders 2D hits by renderer sortingOrder, highest first, with renderer-less hits
            // last, so the loop visits the top-drawn objects first.
            System.Array.Sort(hits, delegate(RaycastHit2D hit1, RaycastHit2D hit2)
                                    {
                                        Renderer r1 = hit1.collider.transform.GetComponent<Renderer>();
                                        Renderer r2 = hit2.collider.transform.GetComponent<Renderer>();
                                        if (r1 == null)
                                        {
                                            r1 = hit1.collider.transform.GetComponentInChildren<Renderer>();
                                        }

                                        if (r2 == null)
										{
											r2 = hit2.collider.transform.GetComponentInChildren<Renderer>();
										}

                                        if (r1 == null)
                                        {
                                            return r2 == null ? 0 : 1;
                                        }
                                        if (r2 == null)
                                        {
                                            return -1;
                                        }
                                        if (r1.sortingOrder == r2.sortingOrder)
                                        {
                                            return 0;
                                        }
                                        if (r1.sortingOrder > r2.sortingOrder)
                                        {
                                            return -1;
                                        }

                                        return 1;
                                    });

            foreach (RaycastHit2D hit in hits)
            {
                //We always prefer 3D objects as 2D ones
                if (foundObject != null)
                {
                    Renderer r = hit.collider.transform.GetComponent<Renderer>();
                    if (r == null)
                    {
                        r = hit.collider.transform.GetComponentInChildren<Renderer>();
                    }
                    
                    // The 3D object wins when this 2D hit has no renderer or is drawn strictly
                    // below it: e.g. 3D order 5 against 2D order 3 picks the 3D object, but 2D
                    // order 5 lets the 2D hit compete.
                    if (r == null || maxSortingOrder > r.sortingOrder)
                    {
                        TryAddNewTouch(pFingerId, foundObject);
                        return;
                    }
                }

                MultiTouchObject touchedObject = hit.collider.transform.GetComponent<MultiTouchObject>();
                if (touchedObject == null)
                {
                    // Falls back to a component on the hit object or its parents, so a child
                    // collider can route the touch to its owning object.
                    touchedObject = hit.transform.GetComponentInParent<MultiTouchObject>();
                }

                if (touchedObject != null)
				{
                    // Locked or disabled objects are skipped and the next lower hit is tried.
                    if (!touchedObject.IsLock && touchedObject.enabled)
                    {
                        TryAddNewTouch(pFingerId, touchedObject);
                        return;
                    }
                }
            }

            // Reached only when no 2D hit claimed the touch, since every claim above returns.
            OtherTouchDown2D(pScreenPos, pFingerId);
        }
        
        // Fallback to the 3D object when 2D support is off or every 2D hit was skipped.
        if (foundObject != null)
        {
            TryAddNewTouch(pFingerId, foundObject);
            return;
        }
    }
    
    
    private void TouchMove(Vector2 pScreenPos, int pFingerId)
    {
        GameObject tmpTouched = GetTouchedObject(pFingerId);
        // A finger already on a Shape-tagged object keeps it; otherwise sliding onto a
        // Shape-tagged 3D object moves the finger to that object.
        if ((tmpTouched == null) || (!tmpTouched.CompareTag("Shape")))
        {
            MultiTouchObject foundObject = null;
            
            if (support3DColliders)
            {
                RaycastHit hit;
                Ray ray = currentCamera.ScreenPointToRay(pScreenPos);

                int maxSortingOrder = 0; 

                if (Physics.Raycast(ray, out hit, 100))
                {
                    if (hit.transform.gameObject.CompareTag("Shape"))
                    {
                        foundObject = hit.transform.GetComponent<MultiTouchObject>();

                        Renderer r = hit.collider.transform.GetComponent<Renderer>();
                        if (r == null)
                        {
                            r = hit.collider.transform.GetComponentInChildren<Renderer>();
                            if (r != null)
                            {
                                maxSortingOrder = r.sortingOrder;
                            }
                        }
                    }
                }
            }

            if (foundObject != null)
            {
                // The indexer overwrites any previous mapping for this finger, unlike the Add in
                // TryAddNewTouch.
                touchedObjects[pFingerId] = foundObject.gameObject;
                foundObject.NewTouch(pFingerId);
            }
        }
    }

    private void TryAddNewTouch(int pFingerId, MultiTouchObject obj)
    {
        // The mapping is skipped when the finger id or the object is already recorded, which keeps
        // Dictionary.Add from throwing on a duplicate key; NewTouch is still called, and the
        // object's own IsMultiToucheable and IsLock checks decide whether it accepts.
        if (!(touchedObjects.ContainsValue(obj.gameObject) || touchedObjects.ContainsKey(pFingerId)))
        {
            touchedObjects.Add(pFingerId, obj.gameObject);
        }

        obj.NewTouch(pFingerId);
    }


    protected virtual void OtherTouchDown2D(Vector2 pScreenPos, int pFingerId)
    {

    }

    protected virtual void OtherTouchDown3D(Vector2 pScreenPos, int pFingerId)
    {

    }

    private Vector3 ConvertToXZCoordinate(Vector3 input)
    {
        // Moves screen y into z and zeroes y, e.g. (100, 200, 0) becomes (100, 0, 200).
        input.z = input.y;
        input.y = 0f;

        return input;
    }
}
