/*
 * Adjusts a shape's trail. The Set methods write the offset and stencil reference into
 * trailMaterial when one is assigned. They size a Unity TrailRenderer or, when there is none, a
 * PigeonCoopToolkit trail. Each physics step, a Unity trail's start colour is made visible only
 * once its bounds outgrow the limit derived from the maximum size.
 */
using UnityEngine;

public class TrailMaterialModifier : MonoBehaviour
{
    private static Color InvisibleTrailColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    private static Color VisibleTrailColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);

    [SerializeField]
    private Material trailMaterial;

    public TrailRenderer trailRenderer;
    public PigeonCoopToolkit.Effects.Trails.Trail pigeonTrailRenderer;

    private float trailBoundsExtentLimit;
    private Rigidbody shapeRigidBody;

    public void SetTrailRelatedRigidbody(Rigidbody rigidBody)
    {
        shapeRigidBody = rigidBody;
    }

    public void SetMaterialOffset(Vector4 newOffset)
    {
        if(trailMaterial != null)
        {
            trailMaterial.SetVector("_Offset", newOffset);
        }
    }

    public void SetMaterialStencilReference(int newStencilReference)
    {
        if(trailMaterial != null)
        {
            trailMaterial.SetInt("_StencilReference", newStencilReference);
        }
    }

    public void SetTrailMaxSize(float maxSize)
    {
        if (trailRenderer != null)
        {
            // With maxSize 2, the width becomes 1.7 and the visibility limit 2.1. The Pigeon trail
            // would get a constant size of about 0.89.
            trailRenderer.widthMultiplier = maxSize * 0.85f;
            trailBoundsExtentLimit = maxSize * 1.05f;
        }
        else
        {
            pigeonTrailRenderer.TrailData.SizeOverLife = new AnimationCurve(new Keyframe(0.0f, maxSize / 2.25f), new Keyframe(1.0f, maxSize / 2.25f));
        }
    }

    private void FixedUpdate()
    {
        if(trailRenderer != null)
        {
            Vector3 trailBounds = trailRenderer.bounds.extents;
            // Sums the x and z half-extents, so a trail still bunched around its shape keeps a
            // transparent start.
            if (trailBounds.x + trailBounds.z < trailBoundsExtentLimit)
            {
                trailRenderer.startColor = InvisibleTrailColor;
            }
            else
            {
                trailRenderer.startColor = VisibleTrailColor;
            }
        }
    }
}
