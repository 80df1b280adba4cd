/// <summary>
/// Fame tiers, lowest first: a letter and a star count, as location_unlocks names them.
/// </summary>
public enum TierID
{
    W1, W2, W3,
    D1, D2, D3,
    C1, C2, C3,
    B1, B2, B3,
    A1, A2, A3,
    S1, S2, S3
}
