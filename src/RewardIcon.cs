using UnityEngine;

/// <summary>
/// One reward of a new fame tier: its icon (or none) and its text, shown as a notification item shows them.
/// </summary>
public class RewardIcon : NotificationItem
{
    public void Setup(GameObject icon, string text)
    {
        SetupNotification(text, icon);
    }
}
