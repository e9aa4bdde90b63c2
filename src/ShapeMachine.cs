/*
 * Passes a ShapeMachineData's three button shapes to its transformer sections in order. The
 * serialized array needs at least three sections.
 */
using UnityEngine;

public class ShapeMachine : MonoBehaviour
{
    [SerializeField]
    private ShapeMachineTransformer[] transformationSections;

    public void SetButtonShapeTypes(ShapeType firstButtonShape, ShapeType secondButtonShape, ShapeType thirdButtonShape)
    {
        transformationSections[0].SetSectionsAffiliatedShape(firstButtonShape);
        transformationSections[1].SetSectionsAffiliatedShape(secondButtonShape);
        transformationSections[2].SetSectionsAffiliatedShape(thirdButtonShape);
    }
}
