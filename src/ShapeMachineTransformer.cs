/*
 * One section of a shape machine. Any collision lights its symbol and raises the material's
 * _Power. The glow ends on collision exit or after 1.5 seconds, whichever comes first. A colliding
 * Shape of another type is switched to this section's type at the first contact point, with a
 * sound, and the tutorial stops. A shape already of this type passes through unchanged.
 */
using System.Collections;
using UnityEngine;

public class ShapeMachineTransformer : MonoBehaviour
{
    public SpriteRenderer shapeSymbol;
    public MeshRenderer sectionRenderer;

    private ShapeType transformSectionShape;

    public void SetSectionsAffiliatedShape(ShapeType shapeType)
    {
        transformSectionShape = shapeType;
        shapeSymbol.sprite = ShapeAndColorGameManager.Instance.shapeFactory.shapeMachineSymbols[(int)shapeType];
    }

    private void OnCollisionEnter(Collision other)
    {
        Shape collidedShape = other.gameObject.GetComponent<Shape>();
        shapeSymbol.sprite = ShapeAndColorGameManager.Instance.shapeFactory.shapeMachineSymbolsLit[(int)transformSectionShape];

        // Renderer.material gives this renderer its own material instance, so the glow stays on
        // this section.
        sectionRenderer.material.SetFloat("_Power", 1.15f);
        StartCoroutine(AutoDisable());

        if (collidedShape != null && collidedShape.shape != transformSectionShape)
        {
            ShapeAndColorGameManager.Instance.shapeFactory.ModifyCurrentShape(collidedShape, transformSectionShape, other.contacts[0].point);
            AudioDispatcher.Instance.DispatchShapeTransformationSound();
            ShapeAndColorGameManager.Instance.StopTutorial();
        }
    }

    private void OnCollisionExit(Collision other)
    {
        DisableHighlight();
    }

    private IEnumerator AutoDisable()
    {
        yield return Yielders.Get(1.5f);
        DisableHighlight();
    }

    private void DisableHighlight()
    {
        shapeSymbol.sprite = ShapeAndColorGameManager.Instance.shapeFactory.shapeMachineSymbols[(int)transformSectionShape];
        sectionRenderer.material.SetFloat("_Power", 1.0f);
    }
}
