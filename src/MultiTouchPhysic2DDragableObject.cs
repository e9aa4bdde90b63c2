/*
 * Drags a Rigidbody2D with forces toward the touch point plus the grab offset, snapping the target
 * onto anchorTransform when close and flinging the body on release after a long enough drag.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class MultiTouchPhysic2DDragableObject : MultiTouchObject
{
    public float moveSpeed = 2000f;
    public float inertiaForce = 100f;
    private const float MIN_DISTANCE_START_DRAG = 0.3f;
    private const float DISTANCE_TO_SLOW = 2.5f;
    private const float DISTANCE_TO_ANCHOR = 0.75f;

    public Transform anchorTransform;

    private bool inDrag;
    private bool inDragCandidate;
    public bool InDrag { get { return inDrag; } }

    private Vector3 posOnTouchDown;
    private Vector3 posOnTouchUp;

    private float timeOnTouchDown;
    private Vector3 startPos;

    private Vector3 decalDrag;

    private Vector3 destPos = Vector3.zero;


    public override void OnTouchDown()
    {
        inDrag = true;
        posOnTouchDown = WorldPosition;
        posOnTouchUp = new Vector3();
        timeOnTouchDown = Time.time;
        decalDrag = new Vector3(transform.position.x, transform.position.y, 0) - WorldPosition;
    }

    public override void OnTouchUp()
    {
        
        // A release less than 0.3 world units from the touch-down point adds no fling force.
        if (Vector3.Distance(WorldPosition,posOnTouchDown) > MIN_DISTANCE_START_DRAG )
        {

            GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            Vector3 mousePos = WorldPosition + decalDrag;

            Vector3 dir = destPos - transform.position;
            float distance = Vector2.Distance(mousePos, transform.position);
            // Fling strength grows with how far the body trails the finger target, e.g. 0.5 units
            // times inertiaForce 100 gives 50, applied toward destPos.
            float force = distance * inertiaForce;
            GetComponent<Rigidbody2D>().AddForce(dir.normalized * force);
        }

        inDrag = false;
        posOnTouchUp = WorldPosition;
    }


    void FixedUpdate()
    {
        if (inDrag)
        {
            // Velocity is cleared every step so only this step's force moves the body, making it
            // follow the finger rather than build up speed.
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            Vector3 targetPos = WorldPosition;
            // Within 0.75 units of the anchor the target becomes the anchor itself, without the
            // grab offset.
            if (anchorTransform != null && Vector3.Distance(WorldPosition + decalDrag, anchorTransform.position) < DISTANCE_TO_ANCHOR)
            {
                targetPos = anchorTransform.position;
            }
            else
            {
                targetPos += decalDrag;
            }

            if (targetPos != default(Vector3))
            {
                destPos = targetPos;
            }

            Vector3 dir = destPos - transform.position;
            float distance = Vector2.Distance(destPos, transform.position);
            float localMoveSpeed = moveSpeed;
            if (distance < DISTANCE_TO_SLOW)
            {
                // Force fades linearly inside 2.5 units, e.g. 1.25 units away gives 2000 × 0.5 =
                // 1000.
                localMoveSpeed *= distance / DISTANCE_TO_SLOW;
            }

            GetComponent<Rigidbody2D>().AddForce(dir.normalized * localMoveSpeed);
        }
    }
}
