/*
 * Applies a sorting layer name and order to the renderer at start and whenever Set is called.
 */
using UnityEngine;

public class SetSortingLayerAndOrder : MonoBehaviour 
{
	public string sortingLayerName;
	public int sortingOrder;
	
	// Use this for initialization
	void Start () 
	{		
		Set(sortingLayerName,sortingOrder);
	}
	
	public void Set(string pSortingLayerName,int pSortingOrder)
	{
		// An empty name keeps the current layer, while the order is always applied, including
		// zero.
		if(pSortingLayerName != string.Empty)
		{
			GetComponent<Renderer>().sortingLayerName = pSortingLayerName;
		}
		GetComponent<Renderer>().sortingOrder = pSortingOrder;
	}
}
