// Stand-in for the Area730 Android local notifications plugin (Area730.Notifications): keeps the scheduled list.
// Read-out for hosts/tests: AndroidNotifications.Scheduled (scheduling an id again replaces that entry).
// Only the id, the body and the delay are kept.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Area730.Notifications
{
    public class Notification
    {
        public int id;
        public string body;
        /// <summary>Time from scheduling to showing.</summary>
        public TimeSpan delay;
    }

    public class NotificationBuilder
    {
        private readonly Notification notification;

        public NotificationBuilder(int id, string title, string body)
        {
            notification = new Notification { id = id, body = body };
        }

        public NotificationBuilder setSmallIcon(string smallIcon) => this;
        public NotificationBuilder setLargeIcon(string largeIcon) => this;
        public NotificationBuilder setColor(string color) => this;
        public NotificationBuilder setTicker(string ticker) => this;
        public NotificationBuilder setDelay(TimeSpan delay) { notification.delay = delay; return this; }

        public Notification build()
        {
            return notification;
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
