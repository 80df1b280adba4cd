using UnityEngine;

/// <summary>
/// A message shown in a banner, with an optional icon.
/// </summary>
public class NotificationBanner
{
    public string text;
    public GameObject icon;

    public NotificationBanner(string text, GameObject icon = null)
    {
        this.text = text;
        this.icon = icon;
    }
}
