/*
 * Ground surfaces, each paired with ground information and a shape trail.
 */
using UnityEngine;

public enum GroundTypes
{
    Bathroom, Chalkboard, Dirt, Grass, Wood
}
