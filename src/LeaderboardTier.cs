using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A fame tier: reached with Limit followers.
/// </summary>
public class LeaderboardTier {
    /// <summary>
    /// "No tier": what nextLeaderboardTier answers at the last tier. It is null, so comparing with
    /// EMPTY and comparing with null mean the same.
    /// </summary>
    public static readonly LeaderboardTier EMPTY = null;

    public TierID Id;
    public int Limit;

    /// <summary>
    /// The tier after this one in tiers (by Id), or EMPTY (null) when this is the last.
    /// </summary>
    public LeaderboardTier nextLeaderboardTier(List<LeaderboardTier> tiers) {
        return tiers.Where(t => t.Id > Id).OrderBy(t => t.Id).FirstOrDefault() ?? EMPTY;
    }
}
