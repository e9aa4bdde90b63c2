/// <summary>
/// The game's four modes: colours, shapes, tunnel and practice.
/// </summary>
public enum GameModes
{
	Colors, Shapes, Tunnel, Practice
}
