/*
 * Keeps an arrow beside a shape while the shape is on the ground, pointing it toward a machine;
 * otherwise the arrow is parked at the world origin. SetupHelpArrow must run before Update does
 * anything. The arrow bobs on a sine wave and fades out as the shape nears the machine.
 */
using UnityEngine;

public class HelpingArrow : MonoBehaviour 
{
    private Shape associatedShape;
    private GameObject associatedMachine;

    private Transform goTransform;

    private bool initComplete = false;

    private float sinWaveValue = 0f;

    [SerializeField]
    private Material arrowMaterial;
    [SerializeField]
    private SpriteRenderer arrowShadowRenderer;

    private Color arrowShadowColor;

    private void Start()
    {
        goTransform = gameObject.transform;

        arrowShadowColor = arrowShadowRenderer.color;
    }

    public void SetupHelpArrow(Shape shape, GameObject machine)
    {
        associatedShape = shape;
        associatedMachine = machine;

        initComplete = true;
    }

	void Update () 
    {
        if (initComplete && associatedShape.OnGround)
        {
            Vector3 direction = (associatedMachine.transform.position - associatedShape.transform.position).normalized;
            // The arrow sits 1.8 units from the shape toward the machine and moves ±0.1 with
            // sin(8t), where t is the time accumulated below.
            goTransform.position = associatedShape.transform.position + direction * (1.8f + Mathf.Sin(sinWaveValue * 8f) * 0.1f);
            // Atan2 of x over z gives the heading in the xz plane. It is converted to degrees and
            // turned by 180 on z.
            Vector3 angleTarget = new Vector3(-90f, 0f, ((Mathf.Atan2(direction.x, direction.z) * 180f) / Mathf.PI) + 180f);
            goTransform.localEulerAngles = angleTarget;
            sinWaveValue += Time.deltaTime;
            


            // Alpha is the shape-to-machine distance minus 2.75, clamped to 0..1. At 3.25 units
            // the alpha is 0.5, and at 2.75 or closer the arrow is invisible. The shadow gets a
            // fifth of that alpha.
            float arrowTransparency = Mathf.Clamp01(Vector3.Distance(associatedMachine.transform.position, associatedShape.transform.position) - 2.75f);

            arrowMaterial.SetFloat("_AlphaValue", arrowTransparency);
            arrowShadowColor.a = arrowTransparency * 0.2f;
            arrowShadowRenderer.color = arrowShadowColor;
        }
        else
        {
            gameObject.transform.position = Vector3.zero;
        }
	}
}
