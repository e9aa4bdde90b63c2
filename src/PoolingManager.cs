/*
 * Reuses spawned copies of prefabs instead of creating new ones each time. Copies are grouped by
 * prefab name. Provide returns the first inactive copy in that group, or instantiates and records
 * a new one, and then activates it. A copy goes back to the pool by being deactivated, either one
 * at a time or through the two Deactivate methods. The dictionary is built in Start, so Provide
 * relies on Start having run.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolingManager : MonoBehaviour 
{
	/// <summary>
	/// The instance.
	/// </summary>
	private static PoolingManager instance;

	/// <summary>
	/// The objects to instanciate.
	/// </summary>
	private Dictionary<string, List<Transform>> instanciedObjects;

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static PoolingManager Instance 
	{
		get 
		{
			// The manager is looked up lazily in the scene, and this stays null if no
			// PoolingManager exists.
			if (instance == null) {
				instance = FindObjectOfType<PoolingManager>();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () 
	{
		instanciedObjects = new Dictionary<string, List<Transform>>();
	}

	/// <summary>
	/// Provide an available instance of the prefab specified
	/// </summary>
	/// <returns>The instance</returns>
	/// <param name="pPrefab">P prefab.</param>
	public Transform Provide(Transform pPrefab)
	{
		Transform instance = null;

		// Groups are keyed by name, so two prefabs that share a name also share one group.
		if(instanciedObjects.ContainsKey(pPrefab.name)){			
			List<Transform> listInstances = instanciedObjects[pPrefab.name];
			foreach(Transform transformInstance in listInstances){
				// An inactive copy counts as free, and active copies are in use.
				if(!transformInstance.gameObject.activeInHierarchy){
					instance = transformInstance;
					break;
				}
			}
			if(instance == null){
				instance = CreateNewObject(pPrefab);
				listInstances.Add(instance);
			}
		}else{
			instance = CreateNewObject(pPrefab);
			List<Transform> listInstances = new List<Transform>();
			listInstances.Add(instance);
			instanciedObjects.Add(pPrefab.name,listInstances);
		}

		// Activating the copy marks it as in use, so Provide won't return it again until it is
		// deactivated.
		instance.gameObject.SetActive(true);

		return instance;
	}

	/// <summary>
	/// Ceates a new instance of a prefab
	/// </summary>
	/// <returns>The new object</returns>
	/// <param name="pPrefab">P prefab.</param>
	private Transform CreateNewObject(Transform pPrefab){
		Transform instance = Instantiate(pPrefab);
		// Pooled copies become children of the manager's object.
		instance.parent = transform;
		return instance;
	}

	/// <summary>
	/// Deactivates all objects.
	/// </summary>
	public void DeactivateAllObjects(){
		foreach (KeyValuePair<string, List<Transform>> listChild in instanciedObjects) {
			List<Transform> list = listChild.Value;
			foreach(Transform child in list){
				child.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Deactivates the objects of prefab.
	/// </summary>
	/// <param name="pPrefab">P prefab.</param>
	public void DeactivateObjectsOfPrefab(Transform pPrefab){
		if(instanciedObjects.ContainsKey(pPrefab.name)){			
			List<Transform> listInstances = instanciedObjects[pPrefab.name];
			foreach(Transform transformInstance in listInstances){
				transformInstance.gameObject.SetActive(false);
			}
		}
	}
}
