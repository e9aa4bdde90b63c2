/// <summary>
/// Materials a shape can be made of: wood, metal or plastic.
/// </summary>
public enum ShapeMaterial
{
    Wood,
    Metal,
    Plastic
}
