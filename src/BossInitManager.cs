using UnityEngine;

/// <summary>
/// The boss fight's intro screen: the fame tiers of the boss and of the player.
/// </summary>
public class BossInitManager : MonoBehaviour
{
    public void SetupTierImages(TierID bossTier, TierID playerTier)
    {
    }
}
