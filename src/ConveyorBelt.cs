/*
 * Pushes shapes along the belt: trigger enter and exit keep the Rigidbody of each object with a
 * Shape component, and each physics step adds a force of 1500 along +x to each.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConveyorBelt : MonoBehaviour {

    private List<Rigidbody> objectsRigidBodiesOnConveyor = new List<Rigidbody>();

    void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.GetComponent<Shape>() != null)
        {
            objectsRigidBodiesOnConveyor.Add(other.gameObject.GetComponent<Rigidbody>());
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.GetComponent<Shape>() != null)
        {
            objectsRigidBodiesOnConveyor.Remove(other.gameObject.GetComponent<Rigidbody>());
        }
    }
	
	// FixedUpdate is called once per physics step
	void FixedUpdate () {
        // A shape destroyed on the belt leaves a reference that compares equal to null in Unity,
        // so it is removed before forces apply.
        objectsRigidBodiesOnConveyor.RemoveAll(body => body == null);
        foreach (Rigidbody body in objectsRigidBodiesOnConveyor)
        {
            body.AddForce(1500f, 0f, 0f);
        }
	}
}
