/*
 * Two plain data records for local notifications: a message type paired with a localization key,
 * and a notification text paired with the delay before it is shown.
 */
using System;

public class LocalNotificationItem
{
    public NotificationService.MessageType type;
    public string locKey;

    public LocalNotificationItem(NotificationService.MessageType type, string localizedStringKey)
    {
        this.type = type;
        this.locKey = localizedStringKey;
    }
}

public class Message
{
    public TimeSpan delay;
    public string text;
    public Message(TimeSpan delay, string text)
    {
        this.delay = delay;
        this.text = text;
    }
}
