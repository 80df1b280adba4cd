/*
 * Sets a notification's text and optionally moves a given icon under IconNode.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationItem : MonoBehaviour
{
    public Text NotificationText;
    public Transform IconNode;

    public void SetupNotification(string st, GameObject icon = null)
    {
        NotificationText.text = st;
        if (icon != null)
        {
            // Passing false keeps the icon's local position, rotation and scale relative to
            // IconNode.
            icon.transform.SetParent(IconNode, false);
        }
    }
}
