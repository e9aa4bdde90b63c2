/*
 * Represents a target hole for one shape and colour. SetHole assigns its meshes, base material and
 * tint and clears the completion flag, and SetMaskFilterMaterial swaps the mask's first material.
 */
using UnityEngine;

public class ObjectiveHole : MonoBehaviour 
{
    public ShapeType shape;
    public ShapeColor color;

    public bool holeCompleted { get; set; }

    [SerializeField]
    private MeshFilter holeMeshFilter;
    [SerializeField]
    private MeshFilter maskMeshFilter;
    [SerializeField]
    private GameObject maskMeshGameObject;

    private Collider collider;

	// Use this for initialization
	void Start () 
    {
        collider = GetComponent<Collider>();
	}

    public void SetPosition(Vector3 newPosition)
    {
        transform.position = newPosition;
    }

    public void SetMaskFilterMaterial(Material maskMaterial)
    {
        // Renderer.materials returns a copy of the array, so the slot is changed on the copy and
        // the whole array is assigned back.
        Material[] mats = maskMeshFilter.GetComponent<Renderer>().materials;
        mats[0] = maskMaterial;
        maskMeshFilter.GetComponent<Renderer>().materials = mats;
    }

    public void SetHole(ShapeType shapeType, ShapeColor shapeColor, Mesh holeMesh, Mesh maskMesh, Material baseMaterial)
    {
        shape = shapeType;
        color = shapeColor;

        // Every new setup marks the hole as not completed.
        holeCompleted = false;

        holeMeshFilter.mesh = holeMesh;
        maskMeshFilter.mesh = maskMesh;

        Material[] mats = GetComponent<Renderer>().materials;
        mats[0] = baseMaterial;
        GetComponent<Renderer>().materials = mats;
        // Accessing material gives this renderer its own instance, so the tint from
        // ShapeColorHelper affects only this hole.
        GetComponent<Renderer>().material.SetColor("_MainColor", ShapeColorHelper.Colors[shapeColor]);
    }
}
