/// <summary>
/// The four kinds of currency: coins, likes, followers and gems.
/// </summary>
public enum CurrencyType
{
    Coin,
    Like,
    Follower,
    Gem
}
