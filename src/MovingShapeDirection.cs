/// <summary>
/// Directions a moving shape can travel, including both diagonals.
/// </summary>
public enum MovingShapeDirection
{
    horizontal, vertical, bottomLeftToTopRight, topLeftToBottomRight
}
