using Big;
using UniRx;
using Zenject;

/// <summary>
/// Upgrades that multiply the agents' likes.
/// </summary>
public class PlayerUpgrades
{
    [Inject] PlayerData player;
    [Inject] GameSettings settings;

    /// <summary>
    /// The followers' like boost, as a factor: each follower adds
    /// PrestigeProfitMultiplierBasePercentage percent (200 followers at 1 percent give 3).
    /// </summary>
    public ReactiveProperty<BigDouble> CurrentFollowersMultiplier;

    [Inject]
    void Init()
    {
        CurrentFollowersMultiplier = player.Followers
            .Select(f => 1 + (BigDouble)f * settings.PrestigeProfitMultiplierBasePercentage / 100)
            .ToReactiveProperty();
    }
}
