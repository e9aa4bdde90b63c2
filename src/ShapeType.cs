/*
 * Eleven shapes. Each value's integer indexes ShapeFactory's mesh and symbol arrays, so reordering
 * this enum means reordering those arrays.
 */
using UnityEngine;

public enum ShapeType
{
    Square, Triangle, Circle, Rectangle, Oval, Pentagon, Trapeze, Star, Heart, Half_Circle, Diamond
}
