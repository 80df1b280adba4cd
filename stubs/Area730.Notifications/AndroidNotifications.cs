// Stand-in for the Area730 Android local notifications plugin (Area730.Notifications): keeps the scheduled list.
// Read-out for hosts/tests: AndroidNotifications.Scheduled (scheduling an id again replaces that entry).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Area730.Notifications
{
    public class Notification
    {
        public int id;
        public string title;
        public string body;
        /// <summary>Time from scheduling to showing.</summary>
        public TimeSpan delay;
        public string ticker;
        public string smallIcon;
        public string largeIcon;
        public string color;

        internal Notification Copy() => (Notification)MemberwiseClone();

        public override string ToString() => id + ": " + title + " - " + body + " (in " + delay + ")";
    }

    public class NotificationBuilder
    {
        private readonly Notification notification;

        public NotificationBuilder(int id, string title, string body)
        {
            notification = new Notification { id = id, title = title, body = body };
        }

        public NotificationBuilder setSmallIcon(string smallIcon) { notification.smallIcon = smallIcon; return this; }
        public NotificationBuilder setLargeIcon(string largeIcon) { notification.largeIcon = largeIcon; return this; }
        public NotificationBuilder setColor(string color) { notification.color = color; return this; }
        public NotificationBuilder setTicker(string ticker) { notification.ticker = ticker; return this; }
        public NotificationBuilder setDelay(TimeSpan delay) { notification.delay = delay; return this; }

        public Notification build()
        {
            return notification.Copy();
        }
    }

    public class AndroidNotifications
    {
        public static readonly List<Notification> Scheduled = new List<Notification>();

        public static void scheduleNotification(Notification notification)
        {
            Scheduled.RemoveAll(n => n.id == notification.id);
            Scheduled.Add(notification);
        }

        public static void cancelNotification(int id)
        {
            Scheduled.RemoveAll(n => n.id == id);
        }

        public static void clearAll()
        {
            Scheduled.Clear();
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            UnityEngine.EngineHost.ResetHooks += () => Scheduled.Clear();
        }
#pragma warning restore CA2255
    }
}
