using System.Collections.Generic;

/// <summary>
/// The other players the game shows: the leaderboard's players, the superstar who gives the
/// goals, and the boss opponents.
/// </summary>
public class SocialPlatformService
{
    /// <summary>
    /// The leaderboard's players by id.
    /// </summary>
    public Dictionary<string, PlatformPlayer> AvailablePlayers = new Dictionary<string, PlatformPlayer>();

    public Avatar GetSuperstarAvatar()
    {
        return new Avatar();
    }

    public PublicPlayerData GetNextBossByDifficulty(BossDifficulty difficulty)
    {
        return new PublicPlayerData { avatar = new Avatar() };
    }
}
