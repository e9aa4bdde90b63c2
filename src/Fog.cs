/*
 * Pushes shadow color, fog color and fog distances into global shader properties once at Start, in
 * edit mode as well as at runtime.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Fog : MonoBehaviour
{
    public Color shadowColor;
    public Color fogColor;
    public float distanceMin;
    public float distanceMax;

    // Start is called before the first frame update
    private void Start()
    {
        // Values are only pushed here, so edits to the fields after Start have no effect until
        // Start runs again.
        SetFog();
    }

    private void SetFog()
    {
        Shader.SetGlobalColor("_ShadowColor", shadowColor);
        Shader.SetGlobalColor("_FogColor", fogColor);
        Shader.SetGlobalFloat("_FogDistanceMin", distanceMin);
        Shader.SetGlobalFloat("_FogDistanceMax", distanceMax);
    }
}
