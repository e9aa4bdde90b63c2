/*
 * Drags an object after the touch in FixedUpdate, keeping the offset at which it was grabbed and
 * easing toward the target, while colliders on the DragRestriction layer block where it may go.
 */
using UnityEngine;

public class MultiTouchDragableObject : MultiTouchObject
{

    public float DRAG_SPEED = 20f;

    public Vector3 offsetWhileInDrag;

    private bool inDrag;
    public bool InDrag
    {
        get
        {
            return inDrag;
        }
        set
        {
            inDrag = value;
            if (inDrag)
            {
                posOnTouchDown = WorldPosition;
                posOnTouchUp = new Vector3();
                // decalDrag is the object-minus-touch offset with z zeroed, so the grab point
                // stays under the finger instead of the object's center jumping to it.
                decalDrag = new Vector3(transform.position.x, transform.position.y, 0) - WorldPosition;
            }
            else
            {
                posOnTouchUp = WorldPosition;
            }
        }
    }

    private Vector3 posOnTouchDown;
    private Vector3 posOnTouchUp;

    private Vector3 startPos;

    private Vector3 decalDrag;

    private Vector3 destPos = Vector3.zero;

    public bool applyZoneRestriction = true;
    private Vector3 lastValidPosition;

    public override void OnTouchDown()
    {
        InDrag = true;
    }

    public override void OnTouchUp()
    {
        InDrag = false;
    }

    protected virtual void FixedUpdate()
    {
        Vector3 stackPos = WorldPosition;
        stackPos += decalDrag;
        if (inDrag)
        {
            stackPos += offsetWhileInDrag;
        }

        if (inDrag)
        {
            // If the object has already entered a restricted zone it is snapped back to the last
            // position found outside one, and no movement happens this step.
            if (applyZoneRestriction && IsInRestrictedZone(transform.position))
            {
                transform.position = lastValidPosition;
            }
            else
            {
                lastValidPosition = transform.position;
                // A target inside a restricted zone or exactly at the origin is ignored, so
                // destPos keeps its previous value.
                if (stackPos != default(Vector3))
                {
                    if (!applyZoneRestriction || !IsInRestrictedZone(stackPos))
                    {
                        destPos = stackPos;
                    }
                }

                // Inside FixedUpdate Time.deltaTime is the fixed step, so with 0.02 s and
                // DRAG_SPEED 20 the object covers 40% of the remaining gap each step.
                transform.position = Vector3.Lerp(transform.position, destPos, Time.deltaTime * DRAG_SPEED);
            }
        }
    }

    private bool IsMovingTowardRestrictedZone(Vector2 pDirection)
    {
        LayerMask mask = 1 << LayerMask.NameToLayer("DragRestriction");
        var hits = Physics2D.RaycastAll(transform.position, pDirection, 1, mask);

        return hits.Length > 0;
    }

    private bool IsInRestrictedZone(Vector2 pPosition)
    {
        LayerMask mask = 1 << LayerMask.NameToLayer("DragRestriction");

        // The world point is turned back into a camera ray so the 2D intersection test finds
        // DragRestriction colliders under that screen point, up to 100 units deep.
        Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(pPosition));

        var hits = Physics2D.GetRayIntersectionAll(ray, 100, mask);

        return hits.Length > 0;
    }
}
