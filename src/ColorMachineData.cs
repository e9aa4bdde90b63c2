/*
 * Serializable settings for one color machine: its orientation and three section colors, each
 * Purple unless set.
 */
using System;

[Serializable]
public class ColorMachineData
{
    public Orientation machineOrientation;

    public ShapeColor firstColor = ShapeColor.Purple;

    public ShapeColor secondColor = ShapeColor.Purple;

    public ShapeColor thirdColor = ShapeColor.Purple;
}
