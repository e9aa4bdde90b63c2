/*
 * Destroys a trail once it has gone without a parent for longer than TrailDestroyDelay.
 * Re-parenting pauses the count but does not reset it.
 */
using UnityEngine;

public class UnusedTrailRemover : MonoBehaviour
{
    private float timeLapseSinceNoParent;

    private void FixedUpdate()
    {
        if(transform.parent == null)
        {
            timeLapseSinceNoParent += Time.deltaTime;

            if (timeLapseSinceNoParent > GameLogicConstants.TrailDestroyDelay)
            {
                Destroy(gameObject);
            }
        }
    }
}
