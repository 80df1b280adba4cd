/// <summary>
/// A player the leaderboard shows.
/// </summary>
public class PlatformPlayer {
    public Avatar avatar;
}
