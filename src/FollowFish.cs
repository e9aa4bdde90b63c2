/*
 * Copies Followed's position, not its rotation, onto this object after each frame's Update calls.
 */
using UnityEngine;

public class FollowFish : MonoBehaviour
{
    public Transform Followed;

    private Transform _transform;
    
    private void Start()
    {
        _transform = transform;
    }

    private void LateUpdate()
    {
        _transform.position = Followed.position;
    }
}
