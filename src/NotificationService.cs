/*
 * Schedules Android local notifications when the app pauses and cancels them when it resumes.
 * Message templates and hour offsets are read from the LocalNotifications TSV resource once, at
 * injection time. On each pause, one randomly chosen message is built for each hour offset from
 * the current game state (estimated gold, unlockable agents, a friend's name), and warnings are
 * added for the cat and ride timers. Scheduling only happens once the NotificationDecision flag is
 * true, and cancelling always clears IDs 0 to 29, which are the indexes used when scheduling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Area730.Notifications;

using Big;

using UniRx;

using UnityEngine;

using Zenject;

public class NotificationService : IInitializable
{
    [Inject(Id = "Root")] private GameObject root;
    [Inject] private BaseData Data;
    [Inject] private ApplicationStateService applicationStateService;
    [Inject] GameService game;
    [Inject] LocalizationService loc;
    [Inject] GameSettings settings;

    public enum MessageType {
        generic,
        goldAmount,
        numberOfAgents,
        friendAction,
        cat,
        ride
    }

    private List<int> m_messageTimings = new List<int>();

    private List<LocalNotificationItem> Items = new List<LocalNotificationItem>();
    
    private List<LocalNotificationItem> parseLocalNotifications()
    {
        // Skip(1) drops the header row; column 0 must exactly match a MessageType name, or
        // Enum.Parse throws; column 2 is the localization key.
        var raw = TSVParser.parser.parseResource("LocalNotifications").Skip(1);
        return raw.Select(line => new LocalNotificationItem((NotificationService.MessageType)Enum.Parse(typeof(NotificationService.MessageType), line[0]), line[2])).ToList();
    }

    private List<int> parseTimings()
    {
        var raw = TSVParser.parser.parseResource("LocalNotifications").Skip(1);
        // Column 4 holds an hour offset; rows where it yields 0 or less are dropped, so each
        // remaining row adds one scheduled message slot.
        return raw.Select(line => line.asInt(4, _ => 0)).Where(t => t > 0).ToList();
    }

    /// <summary>
    /// Zenject calls this while injecting, before Initialize; cancelling here clears anything still
    /// scheduled from an earlier session.
    /// </summary>
    [Inject]
    private void Init()
    {
        if (settings.DebugBuild)
        {
            Debuggable.debug(this, "Initialising NotificationService.");
        }

        m_messageTimings = parseTimings();
        Items = parseLocalNotifications();
        CancelLocalNotifications();
    }

    public void Initialize()
    {
        // Both subscriptions live as long as the root object; resuming clears pending
        // notifications and pausing schedules a fresh set.
        Observable.Where(applicationStateService.StateTransition, t => t.IsResuming()).Subscribe(_ => { CancelLocalNotifications(); }).AddTo(root);
        Observable.Where(applicationStateService.StateTransition, t => t.IsPausing()).Subscribe(_ => { SetLocalNotifications(); }).AddTo(root);
    }

    private void SetLocalNotifications()
    {
        // Cancels first so repeated pauses replace the schedule instead of adding to it.
        CancelLocalNotifications();
        List<Message> messages = generateLocalNotifications();
        SetLocalNotifications(messages);
    }

    /// <summary>
    /// Ad warnings fire this many seconds before a timer runs out; for example, a CatTimer of 300
    /// gives a delay of 270 s, and a timer of 30 or less gets no warning.
    /// </summary>
    private const float AD_WARNING_SECONDS = 30f;

    private List<Message> generateLocalNotifications()
    {
        List<Message> messages = new List<Message>();
        List<string> friends = new List<string>();
        foreach (var f in game.Player.FBPlayers)
        {
            friends.Add(f.Value.Name);
        }

        // One message per hour offset; an offset is skipped when no template passes the filters in
        // createDayRetainedMessage.
        foreach (var hours in m_messageTimings)
        {
            var dayOffset = TimeSpan.FromHours(hours);
            var msg = createDayRetainedMessage(dayOffset, friends);
            if (msg != null) {
                messages.Add(msg);
            }
        }

        if(game.Player.CatTimer.Value > AD_WARNING_SECONDS) {
            TimeSpan catTime = TimeSpan.FromSeconds(game.Player.CatTimer.Value).Subtract(TimeSpan.FromSeconds(AD_WARNING_SECONDS));
            Message msg = createAdMessage(MessageType.cat, catTime);
            if(msg != null) {
                messages.Add(msg);
            }
        }

        if(game.Player.RideTimer.Value > AD_WARNING_SECONDS) {
            TimeSpan rideTime = TimeSpan.FromSeconds(game.Player.RideTimer.Value).Subtract(TimeSpan.FromSeconds(AD_WARNING_SECONDS));
            Message msg = createAdMessage(MessageType.ride, rideTime);
            if(msg != null) {
                messages.Add(msg);
            }
        }

        return messages;
    }
    private Message createDayRetainedMessage(TimeSpan time, List<string> friends)
    {
        var goldAvailable = new BigDouble(0);
        // catOffTime is the offset in whole seconds; catTimeAfter is the smaller of the offset and
        // the cat timer, e.g. a 24 h offset with CatTimer 600 gives 600 and 86400.
        var catOffTime = (long)TimeSpan.FromTicks(time.Ticks).TotalSeconds;
        var catTimeAfter = (long)Mathf.Min(time.Ticks, (TimeSpan.FromSeconds(game.Player.CatTimer.Value)).Ticks) / TimeSpan.TicksPerSecond;
        goldAvailable = game.calculateFutureProfits(catTimeAfter, catOffTime) * settings.CoinsPerLike * settings.IdleCoinMultiplier;

        // Counts runners that are not active yet and whose unlock price is below the estimated
        // gold.
        var numberOfAgentsCanUnlock = game.EconomyRunners.Values.Where(runner => !runner.myState.Active.Value).Where(runner => runner.UnlockPrice < goldAvailable).Count();
        
        // Removes templates that would have nothing to say: gold templates when the estimate is 1
        // or less, agent templates when nothing can be unlocked, and friend templates when there
        // are no friends. Cat templates are always removed here and are only used by
        // createAdMessage.
        List<LocalNotificationItem> items = Items.Where(item => !(item.type == MessageType.goldAmount && goldAvailable <= 1))
                                              .Where(item => !(item.type == MessageType.numberOfAgents && !(numberOfAgentsCanUnlock > 0)))
                                              .Where(item => !(item.type == MessageType.friendAction && !(friends.Count() > 0)))
                                              .Where(item => !(item.type == MessageType.cat))
                                              .ToList();
        
        var msgs = new List<Message>();
        foreach (var item in items)
        {
            switch (item.type)
            {
                case MessageType.generic:
                    {
                        msgs.Add(new Message(time, loc.Text(item.locKey)));
                    }
                    break;
                case MessageType.goldAmount:
                    {
                        msgs.Add(new Message(time, loc.Text(item.locKey, BigString.ToString(goldAvailable, 2))));
                    }
                    break;
                case MessageType.numberOfAgents:
                    {
                        msgs.Add(new Message(time, loc.Text(item.locKey, numberOfAgentsCanUnlock.ToString())));
                    }
                    break;
                case MessageType.friendAction:
                    {
                        // Range with ints excludes the upper bound, and the filter above
                        // guarantees at least one friend, so the index is always valid.
                        msgs.Add(new Message(time, loc.Text(item.locKey, friends[UnityEngine.Random.Range(0, friends.Count())])));
                    }
                    break;
                // Ride templates land here and add nothing, so day messages only use generic,
                // gold, agent and friend templates.
                default:
                    break;
            }
        }

        Message messageToUse = null;
        
        if (msgs.Count > 0)
        {
            // Picks one of the qualifying messages at random; null is returned when none
            // qualified.
            messageToUse = msgs[UnityEngine.Random.Range(0, msgs.Count)];
        }
        
        return messageToUse;
    }

    /// <summary>
    /// Builds one candidate per template of the given type and picks one at random; returns null
    /// when the TSV has no template of that type.
    /// </summary>
    private Message createAdMessage(MessageType mt, TimeSpan time) {
        var msgs = Items.Where(item => item.type == mt)
                        .Select(item => new Message(time, loc.Text(item.locKey)))
                        .ToList();
        Message messageToUse = null;
        
        if (msgs.Count > 0)
        {
            messageToUse = msgs[UnityEngine.Random.Range(0, msgs.Count)];
        }
        
        return messageToUse;
    }

    public void CancelLocalNotifications()
    {
        CancelAllAndroidLocalNotifications();
    }

    public void RequestPermissionForNotifications()
    {
        // Only records consent; SetLocalNotifications schedules nothing until this flag is true.
        Data.NotificationDecision.Value = true;
    }


    /// <summary>
    /// Each message's list index becomes its notification ID. More than MAX_NOTIFICATIONS messages
    /// throws, because the cancel loop only clears IDs below that limit.
    /// </summary>
    public void SetLocalNotifications(List<Message> messages)
    {
        if (Data.NotificationDecision.Value)
        {
            if (messages.Count() > MAX_NOTIFICATIONS)
            {
                throw new SystemException("Too many notifications.");
            }

            var notificationsWithIndex = messages.Select((message, i) => new { i, message });

            foreach (var x in notificationsWithIndex)
            {
                var androidNotification = CreateAndroidLocalNotification(x.i, x.message.text, x.message.delay);
                ScheduleAndroidLocalNotification(androidNotification);
            }
        }
    }

    private const int MAX_NOTIFICATIONS = 30;

    private NotificationBuilder CreateAndroidLocalNotification(int i, string msg, TimeSpan delay)
    {
        // Arguments are the notification ID, the title and the body text.
        var android = new NotificationBuilder(i, "Star Away!", msg);
        android
        .setSmallIcon("notification_small")
        .setLargeIcon("notification_large")
        .setColor("#F25368")
        .setTicker(msg)
        .setDelay(delay);
        return android;
    }

    private void ScheduleAndroidLocalNotification(NotificationBuilder b)
    {
        AndroidNotifications.scheduleNotification(b.build());
    }

    private void CancelAllAndroidLocalNotifications()
    {
        AndroidNotifications.clearAll();
        // Cancels each ID from 0 to 29 one at a time, covering every index SetLocalNotifications
        // can assign.
        Enumerable.Range(0, MAX_NOTIFICATIONS).ToList().ForEach(
            idx =>
            {
                AndroidNotifications.cancelNotification(idx);
            });
        Debuggable.debug(this, MAX_NOTIFICATIONS + " notifications unscheduled");
    }
}
