/*
 * Destroys its own game object delay seconds after the component starts.
 */
using UnityEngine;

public class DestroyAfterDelay : MonoBehaviour
{

	public float delay;

	void Start ()
	{
		Destroy(gameObject, delay);
	}
}
