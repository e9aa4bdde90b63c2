/*
 * Recolors shapes that touch one section of a color machine. Each section keeps its own list of
 * objects in contact. A mixable section also checks its partner's list, and a shape touching both
 * gets mixedColor instead of sectionColor. A color change plays the transformation sound and stops
 * the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class handles the State of a color machine section
/// </summary>
public class ColorMachineSection : MonoBehaviour
{
    public ShapeColor sectionColor;

    public bool isMixableSection;

    public ShapeColor mixedColor;

    [SerializeField]
    private ColorMachineSection otherMixableSection;

    public List<GameObject> shapeTouchingSection = new List<GameObject>();

    public void SetSectionSingularValues(ShapeColor color)
    {
        sectionColor = color;
        // The _PreviousColor shader property receives the display color looked up in
        // ShapeColorHelper.
        GetComponent<MeshRenderer>().material.SetColor("_PreviousColor", ShapeColorHelper.Colors[color]);
    }

    public void SetSectionMixedValues(ShapeColor color)
    {
        mixedColor = color;
    }

    private void OnCollisionEnter(Collision other)
    {
        // Glow is raised while something touches and set back to 1 in OnCollisionExit.
        GetComponent<MeshRenderer>().material.SetFloat("_Power", 1.3f);

        // Every colliding object is recorded, not only shapes, before the tag check.
        shapeTouchingSection.Add(other.gameObject);

        if (other.gameObject.CompareTag("Shape"))
        {
            // When a shape enters the second of two partnered sections it is already in the first
            // one's list, so the mixed color applies.
            if (isMixableSection && otherMixableSection.shapeTouchingSection.Contains(other.gameObject))
            {
                // When the shape needs no change, no recolor, sound or tutorial stop happens.
                if (other.gameObject.GetComponent<Shape>().CheckIfColorChangeNecessary(mixedColor))
                {
                    other.gameObject.GetComponent<Shape>().SetShapeColor(mixedColor, other.contacts[0].point);
                    AudioDispatcher.Instance.DispatchColorTransformationSound();
                    ShapeAndColorGameManager.Instance.StopTutorial();
                }
            }
            else
            {
                if (other.gameObject.GetComponent<Shape>().CheckIfColorChangeNecessary(sectionColor))
                {
                    other.gameObject.GetComponent<Shape>().SetShapeColor(sectionColor, other.contacts[0].point);
                    AudioDispatcher.Instance.DispatchColorTransformationSound();
                    ShapeAndColorGameManager.Instance.StopTutorial();
                }
            }
        }
    }

    private void OnCollisionExit(Collision other)
    {
        shapeTouchingSection.Remove(other.gameObject);
        GetComponent<MeshRenderer>().material.SetFloat("_Power", 1f);
    }
}
