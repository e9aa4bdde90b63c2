/// <summary>
/// Whether a practice card covers a colour or a shape.
/// </summary>
public enum PracticeMode
{
    Color, Shape
}
