/*
 * A fish the player drags directly under the finger to feed a penguin. Trigger callbacks latch the
 * first penguin touched that is not already in a food coma and tell it to look hungry. Releasing
 * over that penguin puts it into a food coma, notifies its controller and hides the fish.
 */
using UnityEngine;

public class FeedingFish : MultiTouchObject
{
    public bool applyZoneRestriction = true;
    public Vector3 offsetWhileInDrag;
    public float DRAG_SPEED = 5f;
    protected Vector3 destPos = Vector3.zero;

    public float positiveVariation;
    public float negativeVariation;
    public bool swimmingRight;

    protected bool inDrag;
    protected Vector3 startPos;
    protected Vector3 decalDrag;
    protected Vector3 lastValidPosition;
    Vector3 posOnTouchDown;
    Vector3 posOnTouchUp;

    private float positionVariation;

    private Animator animator = null;
    private PenguinTouch currentPenguin = null;

    private void Start()
    {
        // The animator is fetched here, so a touch must not arrive before Start runs.
        animator=GetComponent<Animator>();
    }

    public override void OnTouchDown()
    {
        InDrag = true;
        animator.SetBool("IsHanging", true);
    }

    public override void OnTouchUp()
    {
        InDrag = false;
        animator.SetBool("IsHanging", false);
        // Releasing away from any latched penguin only ends the drag; the fish stays active where
        // it was dropped.
        if (currentPenguin != null)
        {
            currentPenguin.isInFoodComa = true;
            currentPenguin.Idle();
            currentPenguin.FallAsleep();
            currentPenguin.MinigameControllerEvent();
            // Deactivating the fish takes it out of play until the minigame controller reactivates
            // it.
            gameObject.SetActive(false);
        }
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
                decalDrag = new Vector3(transform.position.x, transform.position.y, transform.position.z) - WorldPosition;
            }
            else
            {
                posOnTouchUp = WorldPosition;
            }
        }
    }

    public override void Update()
    {
        base.Update();

        if (InDrag)
        {
            transform.position = WorldPosition;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (currentPenguin == null)
        {
            currentPenguin = other.gameObject.GetComponent<PenguinTouch>();
            if (currentPenguin != null && currentPenguin.isInFoodComa)
            {
                // Penguins already in a food coma are not latched, so each fish can only feed a
                // hungry penguin.
                currentPenguin = null;
            }
        }
        // This runs for every trigger entered while a penguin is latched, including other
        // colliders, so HungryHungry may be called again on the same penguin.
        if (currentPenguin != null)
        {
            currentPenguin.HungryHungry();
        }
    }

    private void OnTriggerExit(Collider other)
    {
        PenguinTouch exitedPenguin = other.gameObject.GetComponent<PenguinTouch>();
        // Only leaving the latched penguin clears it; exits from other colliders are ignored.
        if (exitedPenguin != null && currentPenguin == exitedPenguin)
        {
            currentPenguin.NotHungryHungry();
            currentPenguin = null;
        }
    }
}
