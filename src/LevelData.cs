/*
 * Asset describing one level: its shape entries, a count of random shapes, and optional machine
 * settings, each with a presence flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData : ScriptableObject
{
    public string levelName;
    public List<ShapeData> shapeList;
    public int randomShapesAmount;

    public bool hasShapeMachine;
    public ShapeMachineData shapeMachineData;

    public bool hasColorMachine;
    public ColorMachineData colorMachineData;
}
