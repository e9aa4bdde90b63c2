/*
 * Pushes a Rigidbody with forces toward the touch point while a touch is held, and makes it hop on
 * a short tap. OnTouchDown starts the drag and stores the start point, start time and
 * object-to-touch offset. FixedUpdate uses these while inDrag is set, and OnTouchUp clears the
 * flag after choosing between a jump and a fling.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class MultiTouchPhysic3DDragableObject : MultiTouchObject 
{
	const float MIN_DISTANCE_START_DRAG = 0.3f;
	const float CLICK_TIME_TO_JUMP = 0.5f;
	const float DISTANCE_TO_SLOW = 2.5f;
	const float JUMP_FORCE = 150f;
	
	public Vector3 offsetWhileInDrag;
	public float moveSpeed = 2000f;	
	public Vector3 dragPlane = Vector3.forward;
	
	private bool inDrag;
	public bool InDrag { get { return inDrag; } }
	private bool inDragCandidate;
	private Vector3 posOnTouchDown;
	private Vector3 posOnTouchUp;
	private float timeOnTouchDown;
	private Vector3 destPos = Vector3.zero;
	private Vector3 startPos;
	private Vector3 decalDrag;
	
	// Use this for initialization
	protected virtual void Start () 
	{
		groundPlane = new Plane (dragPlane, transform.position);
	}
	
	public override void OnTouchDown ()
	{
		inDrag = true;
		posOnTouchDown = WorldPosition;
		posOnTouchUp = new Vector3();
		timeOnTouchDown = Time.time;
		// Keeping this offset makes the object follow the finger without its centre snapping to
		// the touch point.
		decalDrag = new Vector3 (transform.position.x,transform.position.y,transform.position.z) - WorldPosition;
	}
		
	public override void OnTouchUp ()
	{
		// A tap must release within 0.5 s and move less than 0.3 units; any other release ends a
		// drag.
		if(Time.time - timeOnTouchDown < CLICK_TIME_TO_JUMP && Vector3.Distance(WorldPosition,posOnTouchDown) < MIN_DISTANCE_START_DRAG)
		{
			if(GetComponent<Rigidbody>().velocity == Vector3.zero)
			{
				GetComponent<Rigidbody>().AddForce(0, JUMP_FORCE, 0);
			}
			
			GetComponent<Rigidbody>().velocity = Vector3.zero;		
		}
		else
		{
			
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			Vector3 mousePos = WorldPosition + decalDrag;
			Vector3 forceDir = destPos - transform.position;
			float dist = Vector3.Distance(mousePos,transform.position);
			// The release force grows with distance from the offset touch point; for example, 3
			// units gives a force of 600.
			float force = dist * 200f;
			GetComponent<Rigidbody>().AddForce(forceDir.normalized * force);
		}

		inDrag = false;
		posOnTouchUp = WorldPosition;
	}
	
	void FixedUpdate ()
	{	
		if(inDrag)
		{
			// Velocity is cleared every step, so only this step's force moves the body.
			GetComponent<Rigidbody>().velocity = Vector3.zero;
			Vector3 mousePos = WorldPosition + decalDrag;
			
			mousePos += offsetWhileInDrag;
			if(mousePos != new Vector3())
			{
				destPos = mousePos;
			}
			
			Vector3 forceDir = destPos - transform.position;
			float dist = Vector3.Distance(destPos,transform.position);			
			float localMoveSpeed = moveSpeed;
			if(dist < DISTANCE_TO_SLOW)
			{
				// Within 2.5 units the push shrinks linearly, so the body eases in; for example,
				// at 1.25 units a speed of 2000 becomes 1000.
				localMoveSpeed *= dist/DISTANCE_TO_SLOW;	
			}
			
			
			GetComponent<Rigidbody>().AddForce(forceDir.normalized * localMoveSpeed);
		}
	}
}
