/*
 * Shows a boss's and the player's fame-tier images, each replacing the image that an earlier
 * SetupTierImages call placed under the same node.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// The boss fight's intro screen: the fame tiers of the boss and of the player.
/// </summary>
public class BossInitManager : MonoBehaviour
{
    [Inject]
    private GameInstantiator instantiator;

    [SerializeField]
    private Transform BossTierNode;
    [SerializeField]
    private Transform PlayerTierNode;

    private GameObject m_bossTier;
    private GameObject m_playerTier;

    public void SetupTierImages(TierID bossTier, TierID playerTier)
    {
        m_bossTier = ReplaceTierImage(m_bossTier, BossTierNode, bossTier);
        m_playerTier = ReplaceTierImage(m_playerTier, PlayerTierNode, playerTier);
    }

    private GameObject ReplaceTierImage(GameObject old, Transform node, TierID tier)
    {
        // Null on the first call; later calls destroy the previous image, so each node keeps only
        // the newest one.
        if (old != null)
        {
            old.DestroyAndNotify();
        }
        // Tier W1 loads the Resources prefab FameTiers/FameTier_W1, injected through the
        // container.
        GameObject image = instantiator.Instantiate("FameTiers/FameTier_" + tier.ToString());
        image.transform.SetParent(node, false);
        return image;
    }
}
