using UnityEngine;

/// <summary>
/// One reward of a new fame tier: its icon (or none) and its text.
/// </summary>
public class RewardIcon : MonoBehaviour
{
    public void Setup(GameObject icon, string text)
    {
    }
}
