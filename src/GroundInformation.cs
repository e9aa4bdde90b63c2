/*
 * Asset describing one ground type: its look, the trail object used on it, and its shadow colour.
 */
using UnityEngine;

public class GroundInformation : ScriptableObject
{
    public GroundTypes groundType;
    public Material groundMaterial;
    public Mesh groundMesh;
    public GameObject trailType;
    public Color shadowColor;
}
