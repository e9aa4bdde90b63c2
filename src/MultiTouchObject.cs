/*
 * Tracks the press state of one touchable object after MultiTouchInputManager hands it a finger id
 * through NewTouch. From then on the object polls Input itself each Update, raising OnPress and
 * OnTouchPressed while the finger or mouse button is held, and OnTouchUp then OnUp when it is
 * released. Finger id -1 means the mouse; any other id is matched against Input.touches.
 * Subclasses override the three virtual hooks and read ScreenPosition or WorldPosition to follow
 * the touch.
 */
using UnityEngine;

public class MultiTouchObject : MonoBehaviour
{
    public Camera forceCamera;

    public delegate void StatusUpdateOnDown(MultiTouchObject pObject);
    public event StatusUpdateOnDown OnDown;
    public void AddObserverDownComplete(StatusUpdateOnDown methode)
    {
        OnDown += methode.Invoke;
    }

    public delegate void StatusUpdateOnPress(MultiTouchObject pObject);
    public event StatusUpdateOnPress OnPress;
    public void AddObserverPress(StatusUpdateOnPress methode)
    {
        OnPress += methode.Invoke;
    }

    public delegate void StatusUpdateOnUp(MultiTouchObject pObject);
    public event StatusUpdateOnUp OnUp;
    public void AddObserverUpComplete(StatusUpdateOnUp methode)
    {
        OnUp += methode.Invoke;
    }

    private int currentFingerId;
    private bool pressed;

    protected Vector3 lastTouchPosition;
    protected Plane groundPlane;

    private bool isLock;

    public bool IsLock
    {
        get
        {
            return isLock;
        }
        set
        {
            // Assigning false first ends any current press through CancelTouch, which fires the up
            // hooks; assigning true leaves the press flag set but Update stops polling while
            // locked.
            if (!value)
            {
                CancelTouch();
            }

            isLock = value;
        }
    }

    // Every moment
    public virtual void Update()
    {
        if (pressed && !isLock)
        {
            UpdatePressed();
        }
    }

    // When the object is pressed
    private void UpdatePressed(bool pIsTouchDown = false)
    {
        // For the mouse, pressed mirrors the left button every poll, so releasing it ends the
        // press.
        if (currentFingerId == -1)
        {
            pressed = Input.GetMouseButton(0);
            lastTouchPosition = Input.mousePosition;

            if (!pressed)
            {
                TouchUp();
            }
            else if(!pIsTouchDown)
            {
                TouchPressed();
            }
        }
        else
        {
            
            bool exist = false;
            // This is the zero vector once the finger has lifted; lastTouchPosition is updated
            // only while the finger exists, so OnTouchUp still sees the last real position.
            Vector3 t = GetTouchPosition();

            exist = System.Array.Exists(Input.touches, touch => touch.fingerId == currentFingerId);

            if (exist)
            {
                lastTouchPosition = t;
            }
            
            if (!exist)
            {
                TouchUp();
            }
            else if (!pIsTouchDown)
            {
                TouchPressed();
            }
        }
    }

    public void NewTouch(int pFingerId)
    {
        // A second finger is accepted only when IsMultiToucheable is set, and it then replaces
        // currentFingerId, so only the latest finger is followed.
        if (!pressed || IsMultiToucheable)
        {
            if (!IsLock)
            {
                currentFingerId = pFingerId;
                pressed = true;

                // Primes lastTouchPosition before OnDown and OnTouchDown run, so position reads in
                // them are current; the true flag suppresses the press event for this first poll.
                UpdatePressed(true);

                // OnDown
                if (OnDown != null)
                {
                    OnDown(this);
                }

                OnTouchDown();
            }
        }
    }

    public void CancelTouch()
    {
        // Goes through the IsPressed setter, which ends the press only if one is active.
        IsPressed = false;
    }

    // Call every moment when the object is pressed
    private void TouchPressed()
    {
        // OnPress
        if (OnPress != null)
        {
            OnPress(this);
        }

        OnTouchPressed();
    }

    // Call when released
    private void TouchUp()
    {
        // OnTouchUp runs while pressed is still true, before the OnUp event fires.
        OnTouchUp();

        pressed = false;

        // OnUp
        if (OnUp != null)
        {
            OnUp(this);
        }
    }


    #region VirtualMethod
    public virtual void OnTouchDown()
    {
    }
    public virtual void OnTouchPressed()
    {
    }
    public virtual void OnTouchUp()
    {
    }
    #endregion

    public bool IsPressed
    {
        get
        {
            return pressed;
        }
        set
        {
            // Only a change from true to false is acted on; assigning true is ignored, so a press
            // can start only through NewTouch.
            if (IsPressed && value == false)
            {
                TouchUp();                
            }
        }
    }

    public int FingerId
    {
        get
        {
            return currentFingerId;
        }
    }

    public Vector3 GetTouchPosition()
    {
        for (var i = 0; i < Input.touchCount; ++i) 
        {
            if (Input.touches[i].fingerId == currentFingerId) 
            {
                return Input.touches[i].position;
            }
        }

        // The mouse id -1 never matches a touch, so mouse presses always get the zero vector here.
        return default(Vector3);
    }

    private bool isMultiToucheable;
    public bool IsMultiToucheable
    {
        get
        {
            return isMultiToucheable;
        }
        set
        {
            isMultiToucheable = value;
        }
    }

    protected Vector3 ScreenPosition
    {
        get
        {
            return lastTouchPosition;
        }
    }

    protected Vector3 WorldPosition
    {
        get
        {
            // A 2D collider with an orthographic main camera converts the screen point directly;
            // with a perspective camera it only logs an error and falls through to the zero
            // vector.
            if (GetComponent<Collider2D>() != null)
            {
                if (Camera.main.orthographic)
                {
                    Vector3 t = Camera.main.ScreenToWorldPoint(ScreenPosition);
                    Debug.Log(t);
                    return new Vector3(t.x, t.y, t.z);
                }
                else
                {
                    Debug.LogError("TODO : implement with 2d raycast");
                }
            }
            else
            {
                // With perspective (code from http://forum.unity3d.com/threads/how-to-convert-a-2d-screen-coordinates-in-3d-world-coordinates.121864/#post-810981)
                Vector3 screenPosition = ScreenPosition;

                if (forceCamera == null)
                {
                    // Depth is the vertical distance between object and camera, which fits a
                    // camera looking along y: e.g. camera at y 10 and object at y 0 give a point
                    // 10 units in front of the camera.
                    screenPosition.z = Mathf.Abs(transform.position.y - Camera.main.transform.position.y);

                    return Camera.main.ScreenToWorldPoint(screenPosition);
                }
                else
                {
                    screenPosition.z = Mathf.Abs(transform.position.y - forceCamera.transform.position.y);

                    return forceCamera.ScreenToWorldPoint(screenPosition);
                }
            }

            return new Vector3();
        }
    }

    protected bool IsCursorStillOver()
    {
        Ray ray;
        if (forceCamera == null)
        {
            ray = Camera.main.ScreenPointToRay(ScreenPosition);
        }
        else
        {
            ray = forceCamera.ScreenPointToRay(ScreenPosition);
        }

        // Only 3D colliders within 20 units are tested, and a hit on this object's own transform
        // counts.
        var hits = Physics.RaycastAll(ray, 20);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].transform == transform)
            {
                return true;
            }
        }
        return false;
    }
}
