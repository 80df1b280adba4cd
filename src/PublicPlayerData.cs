/// <summary>
/// What other players see of a player: the avatar and the fame tier.
/// </summary>
public class PublicPlayerData {
    public Avatar avatar;
    public TierID leaderboardTier;
}
