/*
 * Drags the object with its rigidbody toward the touch point. It keeps the grab offset and refuses
 * targets that lie over DragRestriction colliders. The InDrag setter captures the offset when a
 * touch starts, and Update then steers by setting velocity rather than position, so rigidBody must
 * be assigned.
 */
using UnityEngine;

public class DraggableObject : MultiTouchObject {

    public bool applyZoneRestriction = true;

    public Vector3 offsetWhileInDrag = Vector3.zero;
    public float DRAG_SPEED = 5f;
    protected Vector3 destPos = Vector3.zero;

    protected bool inDrag;
    protected Vector3 startPos;
    protected Vector3 decalDrag;
    protected Vector3 lastValidPosition;
    Vector3 posOnTouchDown;
    Vector3 posOnTouchUp;

    [SerializeField]
    protected Rigidbody rigidBody = null;

    public override void OnTouchDown()
    {
        InDrag = true;
    }
    public override void OnTouchUp()
    {
        InDrag = false;
    }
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
                // Offset from the touch point to the object at grab time, added back each frame so
                // the object does not jump under the finger.
                decalDrag = new Vector3(transform.position.x, transform.position.y, transform.position.z) - WorldPosition;
            }
            else
            {
                posOnTouchUp = WorldPosition;
            }
        }
    }
    protected virtual void FixedUpdate()
    {
    }
    public override void Update()
    {
        base.Update();

        if (InDrag)
        {
            Vector3 tempDestPos = WorldPosition + decalDrag;
            if (inDrag)
            {
                tempDestPos += offsetWhileInDrag;
            }
            if (inDrag)
            {
                if (applyZoneRestriction && IsInRestrictedZone(transform.position))
                {
                    // If the body has already slid into a restricted zone, it is put back at its
                    // last position outside one and no velocity is set this frame.
                    transform.position = lastValidPosition;
                }
                else
                {
                    lastValidPosition = transform.position;
                    // A zero target is ignored and a target inside a restricted zone is dropped,
                    // so destPos keeps its previous value.
                    if (tempDestPos != new Vector3())
                    {
                        if (!(applyZoneRestriction && IsInRestrictedZone(tempDestPos)))
                        {
                            destPos = tempDestPos;
                        }
                    }
                    // Copying destPos.y into this point makes only the horizontal gap count toward
                    // distance and direction.
                    Vector3 dif = transform.position;
                    dif.y = destPos.y;
                    if (Vector3.SqrMagnitude(destPos - dif) > .165f)
                    {
                        Vector3 direction = destPos - dif;
                        float dist = direction.sqrMagnitude;
                        // Speed grows with the squared gap, clamped to 0.1..6. A squared gap of 4
                        // gives 7.5 × 4 = 30, and any squared gap over 6 gives 45; the current
                        // velocity then moves about 72% (0.65 / 0.9) of the way toward this.
                        Vector3 newVelocity = (destPos - dif).normalized * 7.5f * Mathf.Clamp(dist, .1f, 6f);
                        rigidBody.velocity = Vector3.Lerp(rigidBody.velocity, newVelocity, .65f / .9f);
                    }
                    else
                    {
                        // Inside the 0.165 squared-distance dead zone the body loses 60% of its
                        // velocity each frame.
                        rigidBody.velocity = rigidBody.velocity * .4f;
                    }
                }

            }
        }
    }
    private bool IsMovingTowardRestrictedZone(Vector2 pDirection)
    {
        LayerMask layermask = 1 << LayerMask.NameToLayer("DragRestriction");

        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, pDirection, 1f, layermask);
        return hits.Length > 0;
    }

    private bool IsInRestrictedZone(Vector2 pPosition)
    {
        LayerMask layermask = 1 << LayerMask.NameToLayer("DragRestriction");
        // The point goes to screen space and back out as a camera ray, so 2D restricted colliders
        // within 100 units along it are found. The Vector2 parameter drops any z value passed in.
        Ray ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(pPosition));
        RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(ray, 100, layermask);
        return hits.Length > 0;
    }
}
