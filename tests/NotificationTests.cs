/*
 * Checks, in a Main scene past all tutorials, what a pause schedules as Android local
 * notifications and what a resume cancels. It also covers how the day messages depend on projected
 * gold and on friends, and how a banner is shown. Analytics events are traced to Flurry, Firebase
 * and Facebook with their parameters, and the cross-promotion either opens the store or launches
 * the installed app.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Area730.Notifications;
using Analytics;
using Firebase.Analytics;
using UnityEngine;
using Xunit;
using XPromoNative;

// Local notifications on pause, banners, analytics events and the cross-promotion.
public class NotificationTests
{
    static PlayerData Start()
    {
        PlayerData player = Play.Main();
        GameHost.Resolve<TutorialService>().SkipAllTutorials();
        EngineHost.Run(1f, 0.1f);
        return player;
    }

    /// <summary>
    /// Sorted by delay, so index 0 is the soonest notification.
    /// </summary>
    static List<Notification> Scheduled() => AndroidNotifications.Scheduled.OrderBy(n => n.delay).ToList();

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void APauseSchedulesTheDayMessagesAndTheAdRemindersOnlyWithConsentAndAResumeCancelsThem(bool consent)
    {
        var player = Start();
        player.NotificationDecision.Value = consent;
        // With the cat boost at 300 seconds, its reminder comes at 270 seconds, 30 seconds before
        // the boost ends.
        player.CatTimer.Value = 300f;
        player.RideTimer.Value = 20f;

        EngineHost.Pause();

        var scheduled = Scheduled();
        if (consent)
        {
            // With consent, exactly four notifications are scheduled: the cat reminder, then one
            // day message each at 24, 72 and 168 hours.
            Assert.Equal(new[] { TimeSpan.FromSeconds(270), TimeSpan.FromHours(24), TimeSpan.FromHours(72), TimeSpan.FromHours(168) },
                scheduled.Select(n => n.delay));
            Assert.Equal("The cat boost is almost over. Watch a video to extend it!", scheduled[0].body);
            Assert.All(scheduled.Skip(1), n => Assert.Contains(n.body, new[] { "Your fans miss you! Come back and stream.", "The stage is waiting for you." }));
        }
        else Assert.Empty(scheduled);

        EngineHost.Resume();
        // Resuming clears every scheduled notification.
        Assert.Empty(AndroidNotifications.Scheduled);
        Assert.Empty(EngineHost.Errors);
    }

    // createDayRetainedMessage offers gold and hires only when the projected gold covers them, and
    // a friend's action only with friends; one candidate is picked per timing.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheDayMessagesOfferOnlyWhatThePlayerWillHave(bool earningWithAFriend)
    {
        var player = Start();
        if (earningWithAFriend)
        {
            // One extra runner earning and one friend entry make the gold, hire and friend
            // messages possible.
            GameHost.Resolve<GameService>().EconomyRunners[1].myState.InvestmentLevel.Value = 1;
            player.FBPlayers["1"] = new FBPlayer { Name = "Anna" };
        }
        player.CatTimer.Value = 300f;
        EngineHost.Run(1f, 0.1f);

        var texts = new HashSet<string>();
        // Each of 20 pause and resume rounds adds that round's day-message texts, skipping the cat
        // reminder.
        for (int i = 0; i < 20; i++)
        {
            EngineHost.Pause();
            foreach (var n in Scheduled().Skip(1)) texts.Add(n.body);
            EngineHost.Resume();
        }

        Assert.Contains("Your fans miss you! Come back and stream.", texts);
        Assert.Contains("The stage is waiting for you.", texts);
        // One projected amount per timing (24, 72, 168 hours).
        Assert.Equal(earningWithAFriend ? 3 : 0, texts.Count(t => Regex.IsMatch(t, @"^Your agents earned [1-9][\d.]*K? coins\. Come and collect them!$")));
        // Hire and friend messages appear only in the earning-with-a-friend case.
        Assert.Equal(earningWithAFriend, texts.Any(t => Regex.IsMatch(t, @"^You can hire [1-9]\d* new agents now!$")));
        Assert.Equal(earningWithAFriend, texts.Contains("Anna is streaming. Can you beat them?"));
    }

    [Fact]
    public void ABannerShowsThroughANotificationItemForAFewSeconds()
    {
        Start();
        var banners = GameHost.Find<NotificationBannerManager>().transform;

        // The banner shows at once in a NotificationItem and is gone after 3.5 seconds.
        GameHost.Resolve<UIState>().Notifications.OnNext(new NotificationBanner("Thank you for your purchase!"));

        Assert.Equal("Thank you for your purchase!", banners.GetComponentInChildren<NotificationItem>().NotificationText.text);
        EngineHost.Run(3.5f, 0.1f);
        Assert.Null(banners.GetComponentInChildren<NotificationItem>(true));
    }

    [Fact]
    public void AnEventReachesFlurryWithItsParametersAndFirebaseWithTheGlobalOnesCappedAt25()
    {
        Start();
        // Fifteen own parameters, P0 to P14.
        var own = Enumerable.Range(0, 15).ToDictionary(i => "P" + i, i => i.ToString());

        GameHost.Resolve<AnalyticsService>().trackEvent("Test_Event", new Dictionary<string, string>(own), 2f);

        var flurry = Flurry.Instance.LoggedEvents.Single(e => e.EventName == "Test_Event");
        Assert.Equal(own, flurry.Parameters);
        var firebase = FirebaseAnalytics.LoggedEvents.Single(e => e.Name == "Test_Event").Parameters;
        // 15 + 14 global parameters, capped at 25.
        Assert.Equal(own.Keys.Concat(new[] { "Ads_Session", "Ads_Lifetime", "Purchases", "Current_Gems", "Session_Number",
            "Prestiges", "Lifetime_Gems", "Max_Level", "Lifetime_Money_Exponent", "Max_Plots_Opened" }), firebase.Select(p => p.Name));
        Assert.Equal(GameHost.Resolve<PlayerData>().SessionNumber.Value.ToString(), firebase.Single(p => p.Name == "Session_Number").Value);
        Assert.Equal(GameHost.Resolve<PlayerData>().playerId, FirebaseAnalytics.UserId);
        // The test host reports the app as not genuine.
        Assert.Equal("False", FirebaseAnalytics.UserProperties["AppGenuine"]);
        // Facebook gets the value to sum, without the event's parameters.
        var fb = Facebook.Unity.FB.LoggedAppEvents.Single(e => e.LogEvent == "Test_Event");
        Assert.Equal(2f, fb.ValueToSum);
        Assert.Empty(fb.Parameters);
    }

    [Theory]
    [InlineData("Location_Changed", "Location", "Gym_1")]
    [InlineData("Gem_Spend", "SpendType", "Test")]
    [InlineData("Deeplink", "Url", "game://open")]
    [InlineData("Achievement_Unlocked", "Achievement_Name", "first_achievement")]
    [InlineData("Plot_Unlocked", "ID", "2")]
    public void GameEventsReachBothAnalytics(string eventName, string parameter, string value)
    {
        var player = Start();
        player.Gems.Value = 10;
        // Each branch triggers its event in its own way.
        if (eventName == "Location_Changed") player.Location.Value = "Gym_1";
        else if (eventName == "Deeplink") EngineHost.OpenDeepLink(value);
        else if (eventName == "Achievement_Unlocked") player.UnlockedAchievementIDs.Add(value);
        else if (eventName == "Plot_Unlocked") // of an agent the configuration lacks, loaded as none
        {
            // A slot with no agent, once unlocked, must still log Plot_Unlocked and throw no
            // exception.
            player.SlotStates[1].Agent = null;
            player.SlotStates[1].InvestmentLevel.Value = 1;
            Assert.DoesNotContain("Exception", Play.Log(() => EngineHost.Run(0.5f, 0.1f)));
        }
        else GameHost.Resolve<GameService>().BuyWithGems(5, "Test", () => { });

        // Flurry and Firebase must each carry the parameter with the same value.
        Assert.Equal(value, Flurry.Instance.LoggedEvents.Single(e => e.EventName == eventName).Parameters[parameter]);
        var firebase = FirebaseAnalytics.LoggedEvents.Single(e => e.Name == eventName).Parameters;
        Assert.Equal(value, firebase.Single(p => p.Name == parameter).Value);
    }

    [Fact]
    public void TheCrossPromotionShowsFarmAwayAndOpensItsStoreTheAppOrTheMenu()
    {
        Start();
        var xpromo = GameHost.Find<XPromoManager>();
        // Only the one promoted game's content is shown, and the more-games content is hidden.
        Assert.True(xpromo.FARMAWAYPopupContent.activeSelf && xpromo.FARMAWAYButonContent.activeSelf);
        Assert.False(xpromo.MOREGAMESPopupContent.activeSelf || xpromo.MOREGAMESButonContent.activeSelf);

        xpromo.DoCrossPromo();
        Assert.Equal(Menu.CrossPromo, GameHost.Resolve<UIState>().MenuOpen.Value);
        xpromo.GotoStoreForXPromoGame();
        // When the app is not installed, the store link opens.
        Assert.Equal("market://details?id=com.example.farmaway", EngineHost.OpenedUrls.Single());

        // Once the package is installed, the same call launches the app, and both actions are
        // logged in order.
        XPromoDevice.InstalledPackages.Add("com.example.farmaway");
        xpromo.DoCrossPromo();
        Assert.Equal("com.example.farmaway", XPromoDevice.Launched.Single());
        Assert.Equal(new[] { "Open_Store", "Open_App" },
            Flurry.Instance.LoggedEvents.Where(e => e.EventName == "X_Promo_Action").Select(e => e.Parameters["action"]));
    }
}
