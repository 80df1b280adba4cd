using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The fame tiers that followers reach, the player's current tier, and the avatars shown on the
/// leaderboard.
/// </summary>
public class FollowersLeaderboardService
{
    [Inject]
    private PlayerData player;
    [Inject]
    private GameInstantiator instantiator;

    /// <summary>
    /// The fame tiers of Resources/fame_tiers, lowest first; the first is reached with 0 followers.
    /// </summary>
    public List<LeaderboardTier> LeaderboardTiers;
    public ReactiveProperty<LeaderboardTier> CurrentLeaderboardTier;

    [Inject]
    private void Init()
    {
        LeaderboardTiers = TSVParser.parser.parseResource("fame_tiers").Skip(1)
            .Select(line => new LeaderboardTier { Id = line.asEnum(0, line.toError<TierID>()), Limit = line.asInt(1, line.toError<int>()) })
            .ToList();
        CurrentLeaderboardTier = player.Followers.Select(f => GetLeaderboardTier(f)).ToReactiveProperty();
    }

    public LeaderboardTier GetLeaderboardTier(TierID id)
    {
        return LeaderboardTiers.First(t => t.Id == id);
    }

    /// <summary>
    /// The highest tier whose Limit the followers reach.
    /// </summary>
    public LeaderboardTier GetLeaderboardTier(int followers)
    {
        return LeaderboardTiers.Last(t => t.Limit <= followers);
    }

    /// <summary>
    /// An injected copy of prefab (which carries a LeaderboardAvatarController) wearing avatar,
    /// drawn at sortingOrder, under parent when one is given.
    /// </summary>
    public LeaderboardAvatarController CreateAvatar(GameObject prefab, Avatar avatar, int sortingOrder, Transform parent = null)
    {
        GameObject go = instantiator.Instantiate(prefab);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
        LeaderboardAvatarController controller = go.GetComponent<LeaderboardAvatarController>();
        controller.SetAvatar(avatar);
        return controller;
    }
}
