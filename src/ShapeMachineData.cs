/*
 * Level setting giving the shape each of a shape machine's three buttons produces.
 */
using System;

[Serializable]
public class ShapeMachineData
{
    public ShapeType firstButtonShape;
    public ShapeType secondButtonShape;
    public ShapeType thirdButtonShape;
}
