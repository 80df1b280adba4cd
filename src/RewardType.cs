/// <summary>
/// Kind of a reward; the names are read from the tables ("addToCoinsX500"), none is the default.
/// </summary>
public enum RewardType
{
    none = 0,
    addToCoins,
    addToLikes,
    addToPrestigeLikes,
    addToFollowers,
    addToGems,
    multiplyCat,
    activity,
    cloth
}
