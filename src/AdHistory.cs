/// <summary>
/// An ad the player watched: where, and when (UTC ticks).
/// </summary>
public class AdHistory {
    public AdPlacement placement;
    public long time;
}
