/*
 * Builds and recycles a level's pieces. Shapes and holes come from per-kind pools. A Get call
 * reuses the most recently freed object or instantiates the prefab, moves it to the in-use list,
 * dresses it with the mesh at its ShapeType index and activates it; the Free calls move objects
 * back and deactivate them. HandleShapeData turns one ShapeData entry into a shape and/or a hole
 * of the same colour, while the machine handlers always instantiate fresh machines. Other classes
 * reach the factory through ShapeAndColorGameManager to reshape shapes and look up machine
 * symbols.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShapeFactory : MonoBehaviour
{
    public GameObject shapePrefab;
    public GameObject holePrefab;
    public GameObject colorMachinePrefab;
    public GameObject shapeMachinePrefab;

    /// <summary>
    /// Indexed by (int)ShapeType, so this array needs one mesh per shape type in the enum's order.
    /// The hole mesh, hole mask and machine symbol arrays follow the same rule.
    /// </summary>
    public Mesh[] shapeMeshes;
    public Mesh[] shapeColliderMeshes;

    public Material[] baseShapeMaterials;
    public Material[] baseHoleMaterials;

    public Mesh[] holeMeshes;
    public Mesh[] holeMaskMeshes;

    public Sprite[] shapeMachineSymbols;
    public Sprite[] shapeMachineSymbolsLit;

    /// <summary>
    /// Get moves objects from the unused list to the in-use list, and the Free methods move them
    /// back.
    /// </summary>
    private List<GameObject> unusedShapePool = new List<GameObject>();
    private List<GameObject> unusedHolePool = new List<GameObject>();
    private List<GameObject> shapeInUsePool = new List<GameObject>();
    private List<GameObject> holeInUsePool = new List<GameObject>();

    public GameObject GetShape(ShapeType shapeType, ShapeColor shapeColor)
    {
        GameObject shapeObject;

        if (unusedShapePool.Count > 0)
        {
            // Takes the last element, which is the most recently freed object; Remove then drops
            // its first matching entry.
            shapeObject = unusedShapePool.LastOrDefault();
            unusedShapePool.Remove(shapeObject);
            shapeInUsePool.Add(shapeObject);
        }
        else
        {
            shapeObject = Instantiate(shapePrefab);
            shapeInUsePool.Add(shapeObject);
        }

        // Only baseShapeMaterials[0] is ever passed, and the colour is handed over separately.
        shapeObject.GetComponent<Shape>().SetShape(shapeType, shapeColor, shapeMeshes[(int)shapeType], shapeColliderMeshes[(int)shapeType], baseShapeMaterials[0]);
        shapeObject.SetActive(true);

        return shapeObject;
    }

    /// <summary>
    /// Called by a shape machine section when a shape of another type touches it; the contact point
    /// is forwarded to the shape's switch.
    /// </summary>
    public void ModifyCurrentShape(Shape modifiedShape, ShapeType newShapeType, Vector3 contactPoint)
    {
        modifiedShape.SwitchShape(newShapeType, shapeMeshes[(int)newShapeType], shapeColliderMeshes[(int)newShapeType], contactPoint);
    }

    public GameObject GetHole(ShapeType holeType, ShapeColor holeColor)
    {
        GameObject holeObject;

        if (unusedHolePool.Count > 0)
        {
            holeObject = unusedHolePool.LastOrDefault();
            unusedHolePool.Remove(holeObject);
            holeInUsePool.Add(holeObject);
        }
        else
        {
            holeObject = Instantiate(holePrefab);
            holeInUsePool.Add(holeObject);
        }

        holeObject.GetComponent<ObjectiveHole>().SetHole(holeType, holeColor, holeMeshes[(int)holeType], holeMaskMeshes[(int)holeType], baseHoleMaterials[0]);
        holeObject.SetActive(true);

        return holeObject;
    }

    /// <summary>
    /// Each call instantiates a fresh copy of the given trail. A null trail leaves the shape's
    /// trail type and trail unchanged.
    /// </summary>
    public void SetShapeTrail(Shape shape, GroundTypes groundType, GameObject trail)
    {
        if(trail != null)
        {
            shape.shapeTrailType = groundType;
            shape.SetTrail(Instantiate(trail));
        }
    }

    public void StoreShapeTrail(Shape shape, GroundTypes groundType)
    {
        shape.RemoveTrail();
    }

    /// <summary>
    /// An entry marked random yields nothing unless spawningRandomShape is true. One listed colour
    /// is used as is. Several colours pick one uniformly, and Random.Range with int bounds excludes
    /// the upper bound, so three colours give index 0, 1 or 2. No colours falls back to Red with a
    /// warning. justTheHole skips the shape and fakeShape skips the hole, so either out value may
    /// come back null.
    /// </summary>
    public void HandleShapeData(ShapeData shapeData, out GameObject shape, out GameObject hole, bool spawningRandomShape = false)
    {
        shape = null;
        hole = null;

        if (!shapeData.randomShape || spawningRandomShape)
        {
            ShapeColor color = ShapeColor.Red;
            if (shapeData.colors.Count == 1)
            {
                color = shapeData.colors[0];
            }
            else if (shapeData.colors.Count > 1)
            {
                color = shapeData.colors[Random.Range(0, shapeData.colors.Count)];
            }
            else
            {
                Debug.LogWarning("No colors set for shape.");
            }

            if (!shapeData.justTheHole)
            {
                shape = GetShape(shapeData.shape, color);
                shape.GetComponent<Shape>().exploding = shapeData.explodingShape;
                shape.GetComponent<Shape>().moving = shapeData.movingShape;
            }

            if (!shapeData.fakeShape)
            {
                hole = GetHole(shapeData.shape, color);
            }
        }
    }
    /// <summary>
    /// Always instantiates a new machine rather than pooling one, colours its three sections, then
    /// turns it about Y. South and unknown values keep the prefab's facing, West turns it 90°,
    /// North 180° and East 270°.
    /// </summary>
    public void HandleColorMachineData(ColorMachineData colorMachineData, out GameObject colorMachine)
    {
        colorMachine = null;
        colorMachine = Instantiate(colorMachinePrefab);
        ColorMachine machine = colorMachine.GetComponent<ColorMachine>();

        machine.SetMainColor(colorMachineData.firstColor, ColorMachineSections.FirstSection);
        machine.SetMainColor(colorMachineData.secondColor, ColorMachineSections.SecondSection);
        machine.SetMainColor(colorMachineData.thirdColor, ColorMachineSections.ThirdSection);

        switch(colorMachineData.machineOrientation)
        {
            case Orientation.North:
                colorMachine.transform.Rotate(new Vector3(0.0f, 180.0f, 0.0f));
                break;
            case Orientation.East:
                colorMachine.transform.Rotate(new Vector3(0.0f, 270.0f, 0.0f));
                break;
            case Orientation.South:
                colorMachine.transform.Rotate(new Vector3(0.0f, 0.0f, 0.0f));
                break;
            case Orientation.West:
                colorMachine.transform.Rotate(new Vector3(0.0f, 90.0f, 0.0f));
                break;
            default:
                colorMachine.transform.Rotate(new Vector3(0.0f, 0.0f, 0.0f));
                break;
        }
    }

    /// <summary>
    /// Always instantiates a new machine and hands the three button shapes to its sections in
    /// order.
    /// </summary>
    public void HandleShapeMachineData(ShapeMachineData shapeMachineData, out GameObject shapeMachine)
    {
        shapeMachine = null;
        shapeMachine = Instantiate(shapeMachinePrefab);
        ShapeMachine machine = shapeMachine.GetComponent<ShapeMachine>();

        machine.SetButtonShapeTypes(shapeMachineData.firstButtonShape, shapeMachineData.secondButtonShape, shapeMachineData.thirdButtonShape);
    }

    /// <summary>
    /// Moves every in-use shape to the unused list, then zeroes velocity and deactivates everything
    /// in that list, including shapes freed earlier.
    /// </summary>
    public void FreeAllShapes()
    {
        unusedShapePool.AddRange(shapeInUsePool);
        shapeInUsePool.Clear();

        foreach (GameObject shape in unusedShapePool)
        {
            shape.GetComponent<Rigidbody>().velocity = Vector3.zero;
            shape.SetActive(false);
        }
    }

    public void FreeAllHoles()
    {
        unusedHolePool.AddRange(holeInUsePool);
        holeInUsePool.Clear();

        foreach (GameObject hole in unusedHolePool)
        {
            hole.SetActive(false);
        }
    }

    /// <summary>
    /// Only the listed shapes change lists, but the second loop resets and deactivates every unused
    /// shape.
    /// </summary>
    public void FreeShapes(List<Shape> shapesToFree)
    {
        foreach (Shape shape in shapesToFree)
        {
            unusedShapePool.Add(shape.gameObject);
            shapeInUsePool.Remove(shape.gameObject);
        }

        foreach (GameObject shape in unusedShapePool)
        {
            shape.GetComponent<Rigidbody>().velocity = Vector3.zero;
            shape.SetActive(false);
        }
    }

    /// <summary>
    /// Removes each listed shape's trail; the shapes stay in their pools.
    /// </summary>
    public void RemoveTrails(List<Shape> shapesToRemoveTrail, GroundTypes groundType)
    {
        foreach (Shape shape in shapesToRemoveTrail)
        {
            StoreShapeTrail(shape, groundType);
        }
    }

    public void FreeHoles(List<ObjectiveHole> holesToFree)
    {
        foreach (ObjectiveHole hole in holesToFree)
        {
            unusedHolePool.Add(hole.gameObject);
            holeInUsePool.Remove(hole.gameObject);
        }

        foreach (GameObject hole in unusedHolePool)
        {
            hole.SetActive(false);
        }
    }

    /// <summary>
    /// Single-shape form of FreeShapes that resets and deactivates only this shape.
    /// </summary>
    public void FreeShape(Shape shape)
    {
        unusedShapePool.Add(shape.gameObject);
        shapeInUsePool.Remove(shape.gameObject);
        shape.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
        shape.gameObject.SetActive(false);
    }
}
