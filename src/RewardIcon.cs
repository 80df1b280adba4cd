using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward of a new fame tier: its icon (or none) and its text.
/// </summary>
public class RewardIcon : MonoBehaviour
{
    [SerializeField]
    private Transform IconNode;
    [SerializeField]
    private Text RewardText;

    /// <summary>
    /// Puts icon (when one is given) under IconNode and shows text.
    /// </summary>
    public void Setup(GameObject icon, string text)
    {
        if (icon != null)
        {
            icon.transform.SetParent(IconNode, false);
        }
        RewardText.text = text;
    }
}
