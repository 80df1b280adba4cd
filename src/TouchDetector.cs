/// <summary>
/// Detects the player's touches on the screen.
/// </summary>
public class TouchDetector
{
}
