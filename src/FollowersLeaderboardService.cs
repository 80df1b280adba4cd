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
    /// The fame tiers, lowest first.
    /// </summary>
    public List<LeaderboardTier> LeaderboardTiers = new List<LeaderboardTier>();
    public ReactiveProperty<LeaderboardTier> CurrentLeaderboardTier;

    [Inject]
    private void Init()
    {
        CurrentLeaderboardTier = player.Followers.Select(f => GetLeaderboardTier(f)).ToReactiveProperty();
    }

    /// <summary>
    /// The tier with this id. A tier missing from LeaderboardTiers is reached with 0 followers
    /// when it is the lowest TierID and never otherwise.
    /// </summary>
    public LeaderboardTier GetLeaderboardTier(TierID id)
    {
        return LeaderboardTiers.FirstOrDefault(t => t.Id == id)
            ?? new LeaderboardTier { Id = id, Limit = id == default(TierID) ? 0 : int.MaxValue };
    }

    /// <summary>
    /// The highest tier whose Limit the followers reach; the lowest tier when they reach none.
    /// </summary>
    public LeaderboardTier GetLeaderboardTier(int followers)
    {
        return LeaderboardTiers.Where(t => t.Limit <= followers).OrderBy(t => t.Limit).LastOrDefault()
            ?? GetLeaderboardTier(default(TierID));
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
        MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
        if (meshRenderer != null)
        {
            meshRenderer.sortingOrder = sortingOrder;
        }
        LeaderboardAvatarController controller = go.GetComponent<LeaderboardAvatarController>();
        controller.SetAvatar(avatar);
        return controller;
    }
}
