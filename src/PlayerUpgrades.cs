using Big;
using UniRx;

/// <summary>
/// Upgrades that multiply the agents' likes.
/// </summary>
public class PlayerUpgrades
{
    /// <summary>
    /// The followers' like boost, as a factor.
    /// </summary>
    public ReactiveProperty<BigDouble> CurrentFollowersMultiplier = new ReactiveProperty<BigDouble>(1L);
}
