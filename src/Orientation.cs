/// <summary>
/// Compass facing of a colour machine; ShapeFactory maps each one to a Y rotation.
/// </summary>
public enum Orientation
{
    North,
    East,
    South,
    West
}
