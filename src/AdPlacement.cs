/// <summary>
/// Where an ad is shown from.
/// </summary>
public enum AdPlacement
{
    cat,
    dailydouble,
    map
}
