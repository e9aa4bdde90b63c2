/*
 * Moves the renderer to the Front sorting layer and/or sets its order in layer, either at start or
 * on request.
 */
using UnityEngine;

public class SetFrontLayer : MonoBehaviour 
{
	public bool onFrontLayer;
	public int sortingOrder;

	// Use this for initialization
	void Start () 
	{		
		if(onFrontLayer)
		{
			GetComponent<Renderer>().sortingLayerName = "Front";
		}
		
		// A value of zero leaves the renderer's existing order untouched.
		if(sortingOrder != 0)
		{
			GetComponent<Renderer>().sortingOrder = sortingOrder;
		}
	}
	
	public void Set(bool pOnFrontLayer)
	{
		if(pOnFrontLayer)
		{
			GetComponent<Renderer>().sortingLayerName = "Front";
		}
		else
		{
			GetComponent<Renderer>().sortingLayerName = "Default";
		}
	}
	
	public void Set(bool pOnFrontLayer,int pSortingOrder)
	{
		// Unlike Set(bool), passing false here keeps the current layer instead of switching back
		// to Default.
		if(pOnFrontLayer)
		{
			GetComponent<Renderer>().sortingLayerName = "Front";
		}
		
		GetComponent<Renderer>().sortingOrder = pSortingOrder;
	}
}
