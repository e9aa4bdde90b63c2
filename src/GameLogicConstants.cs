/// <summary>
/// Constants representing the game mechanics and score computation
/// </summary>
public class GameLogicConstants
{
    /// <summary>
    /// The maximum distance between a shape and its target hole
    /// </summary>
    public static float ShapeToHoleDistance = 0.6f;

	public static float ShapeExplosionTime = 8f;

    public static float TrailDestroyDelay = 5f;

    public static int MaxFreePlayLevelNumber = 9;

    /// <summary>
    /// The maximum row of the Grid
    /// </summary>
    public static int MaxRow = 5;
    
    /// <summary>
    /// The maximum column of the Grid
    /// </summary>
    public static int MaxColumn = 6;

    /// <summary>
    /// Picking the same shape successes required to unlock the mastery (no repeating success is accepted)
    /// </summary>
    public static int ShapeMasteryRequirement = 5;
    
    /// <summary>
    /// Picking the same color successes required to unlock the mastery (no repeating success is accepted)
    /// </summary>
    public static int ColorMasteryRequirement = 5;
}
