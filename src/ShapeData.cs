/*
 * Serializable description of one level entry: the shape, the colours it may take, and flags for
 * fake, random, moving or exploding shapes or for a hole alone.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ShapeData
{
    public ShapeType shape;
    public List<ShapeColor> colors;
    public bool fakeShape;
    public bool randomShape;
    public bool movingShape;
    public bool explodingShape;
    public bool justTheHole;

    public ShapeData()
    {
        colors = new List<ShapeColor>();
        fakeShape = false;
        randomShape = false;
        movingShape = false;
        explodingShape = false;
    }
}
