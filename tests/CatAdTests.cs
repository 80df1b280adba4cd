/*
 * Checks the cat boost, ad rewards and idle earnings on a game with one agent earning. Tests play
 * ads through AdManager and advance simulated time with EngineHost. They fake time away with Away,
 * which backdates LastSaved and raises a PAUSED to PLAYING transition, or use a real pause and
 * restart. Then they compare timers and earnings with multiples of the per-second earnings read
 * before. Two theories call the cat contribution and idle profit calculations directly with fixed
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The cat boost, the ads and the welcome back.
public class CatAdTests
{
    const float Hour = 3600f;

    /// <summary>
    /// Slot 0 at level 1 gives nonzero earnings, so every multiple compared below is meaningful.
    /// </summary>
    static PlayerData StartWithAnAgent()
    {
        var player = Play.Main();
        player.SlotStates[0].InvestmentLevel.Value = 1;
        Assert.True(GameHost.Resolve<GameService>().TotalEarningsPerSecond.Value > 0L, "no earnings");
        return player;
    }

    static double Eps() => GameHost.Resolve<GameService>().TotalEarningsPerSecond.Value.ToDouble();

    /// <summary>
    /// The last save is moved back by the given seconds and a resume at the current tick is
    /// signalled, as if the player came back after that long.
    /// </summary>
    static void Away(PlayerData player, float seconds)
    {
        long now = GameHost.Resolve<TimeService>().NowTicks();
        player.LastSaved = now - TimeSpan.FromSeconds(seconds).Ticks;
        GameHost.Resolve<ApplicationStateService>().StateTransition.Value = new ApplicationStateTransition(
            ApplicationStateTransition.State.PAUSED, ApplicationStateTransition.State.PLAYING, now);
    }

    static GameObject WelcomeBackPopup() => GameHost.Find<WelcomeBackManager>().transform.Find("WelcomebackPopup").gameObject;

    [Fact]
    public void CatAdStartsTheBoostAndExtendsItUpToTheCap()
    {
        var player = StartWithAnAgent();
        var settings = GameHost.Resolve<GameSettings>();
        var ads = GameHost.Find<AdManager>();
        double baseEps = Eps();

        // The first cat ad starts four hours and ×1.5; the timer range allows for the 0.5 s run
        // counting it down.
        ads.ShowCatAd();
        EngineHost.Run(0.5f, 0.1f);
        Assert.InRange(player.CatTimer.Value, 4 * Hour - 1, 4 * Hour);
        Assert.Equal(baseEps * 1.5, Eps(), 6);

        // A second ad adds CatExtendTime and raises the boost to ×2.
        ads.ShowCatAd();
        EngineHost.Run(0.5f, 0.1f);
        Assert.InRange(player.CatTimer.Value, 4 * Hour + settings.CatExtendTime - 2, 4 * Hour + settings.CatExtendTime);
        Assert.Equal(baseEps * 2, Eps(), 6);

        // 100 s below the cap, a third ad stops at CatMaxDuration and gives ×4; all three ads are
        // counted once each.
        player.CatTimer.Value = settings.CatMaxDuration - 100;
        ads.ShowCatAd();
        EngineHost.Run(0.2f, 0.1f);
        Assert.Equal(settings.CatMaxDuration, player.CatTimer.Value);
        Assert.Equal(baseEps * 4, Eps(), 6);
        Assert.Equal(3, player.LifetimeCats.Value);
        Assert.Equal(3, player.AdsWatched.Count(a => a.placement == AdPlacement.cat));
    }

    [Fact]
    public void CatTimerCountsDownAndStopsWhileThePlayIsPaused()
    {
        var player = StartWithAnAgent();
        GameHost.Find<AdManager>().ShowCatAd();
        EngineHost.Run(10f, 0.1f);
        Assert.InRange(player.CatTimer.Value, 4 * Hour - 11, 4 * Hour - 9);

        float atPause = player.CatTimer.Value;
        long now = GameHost.Resolve<TimeService>().NowTicks();
        // Signalling a pause freezes the timer while frames still run.
        GameHost.Resolve<ApplicationStateService>().StateTransition.Value = new ApplicationStateTransition(ApplicationStateTransition.State.PLAYING, ApplicationStateTransition.State.PAUSED, now);
        EngineHost.Run(10f, 0.1f);
        Assert.Equal(atPause, player.CatTimer.Value);

        // Coming back after 100 s away takes those seconds off at once, then normal countdown
        // resumes.
        Away(player, 100);
        Assert.Equal(atPause - 100, player.CatTimer.Value);
        EngineHost.Run(10f, 0.1f);
        Assert.InRange(player.CatTimer.Value, atPause - 111, atPause - 108);
    }

    [Theory]
    [InlineData(3 * Hour, 2 * Hour, new[] { 0f, 5400f, 7200f, 0f, 0f, 0f })]
    [InlineData(0f, 20 * Hour, new[] { 0f, 21600f, 28800f, 36000f, 43200f, 57600f })]
    public void CatProfitContributionsWeighEachLevelsSeconds(float timer, float away, float[] expected)
    {
        // For 3 h left and 2 h away, the contributions sum to 5400 + 7200 = 12600, the base
        // seconds of the idle profit case below.
        Assert.Equal(expected, new CatAdRunner().GetCatProfitContributionsPerLevel(timer, away));
    }

    [Theory]
    [InlineData(3 * Hour, 7200L, 7200f, 12600.0)]
    [InlineData(0f, 600L, 1000f, 1300.0)]
    public void IdleProfitsPayCatSecondsByTheirLevel(float catTimerNow, long secsWithCat, float away, double baseSeconds)
    {
        var player = StartWithAnAgent();
        double baseEps = Eps();
        player.CatTimer.Value = catTimerNow;
        player.LastSaved = GameHost.Resolve<TimeService>().NowTicks() - TimeSpan.FromSeconds(away).Ticks;

        BigDouble profit = GameHost.Resolve<GameService>().calculateIdleProfits(secsWithCat);

        Assert.Equal(baseEps * baseSeconds, profit.ToDouble(), 3);
    }

    [Fact]
    public void WelcomeBackPaysTheIdleEarningsAndTheDailyDoubleOnce()
    {
        var player = StartWithAnAgent();
        var settings = GameHost.Resolve<GameSettings>();
        // An hour away pays eps × 3600 × IdleCoinMultiplier likes, and that times CoinsPerLike in
        // coins.
        double likes = Eps() * Hour * settings.IdleCoinMultiplier;
        double coins = likes * settings.CoinsPerLike;
        BigDouble coins0 = player.Coins.Value, likes0 = player.PrestigeLikes.Value;
        GameObject popup = WelcomeBackPopup();
        Assert.False(popup.activeSelf);

        Away(player, Hour);

        Assert.True(popup.activeSelf);
        Assert.Equal(coins, (player.Coins.Value - coins0).ToDouble(), 3);
        Assert.Equal(likes, (player.PrestigeLikes.Value - likes0).ToDouble(), 3);

        var ads = GameHost.Find<AdManager>();
        GameObject doubleButton = GameObject.Find("DoubleButton");
        // Two daily double ads in a row pay only one doubling: the coins gained end at twice the
        // idle coins.
        for (int i = 0; i < 2; i++)
        {
            ads.ShowDailyDoubleAd();
            EngineHost.Run(0.3f, 0.1f);
        }
        Assert.Equal(2 * coins, (player.Coins.Value - coins0).ToDouble(), 3);
        // One daily double a day (Resources/ad_caps.tsv): the button gives way to the plain one.
        EngineHost.Run(1f, 0.1f);
        Assert.False(doubleButton.activeSelf);
    }

    [Fact]
    public void ARestartAfterAnHourAwayPaysTheWelcomeBackOfThatHour()
    {
        var player = StartWithAnAgent();
        GameHost.Find<AdManager>().ShowCatAd();
        player.RideTimer.Value = 2 * Hour;
        EngineHost.Run(3f, 0.1f);
        // The cat's first level (×1.5) lasts the whole hour.
        double likes = Eps() * Hour, coins = likes * GameHost.Resolve<GameSettings>().CoinsPerLike;
        BigDouble coins0 = player.Coins.Value, likes0 = player.PrestigeLikes.Value;
        float cat = player.CatTimer.Value, ride = player.RideTimer.Value;
        // Pausing saves the game; an hour passes with no frames and the game starts again from the
        // same server.
        EngineHost.Pause();

        EngineHost.PassTimeWithoutFrames(Hour);
        player = Play.Main(server: GameHost.Server);

        Assert.True(WelcomeBackPopup().activeSelf);
        Assert.InRange((player.Coins.Value - coins0).ToDouble(), coins * 0.999, coins * 1.001);
        Assert.InRange((player.PrestigeLikes.Value - likes0).ToDouble(), likes * 0.999, likes * 1.001);
        // Both timers lose the hour spent away, within a second.
        Assert.InRange(player.CatTimer.Value, cat - Hour - 1, cat - Hour);
        Assert.InRange(player.RideTimer.Value, ride - Hour - 1, ride - Hour);
    }

    [Theory]
    [InlineData(ShowResult.Skipped, AdService.V2PShowResult.Skipped)]
    [InlineData(ShowResult.Failed, AdService.V2PShowResult.Failed)]
    public void AnAdNotWatchedReachesFailedAds(ShowResult shown, AdService.V2PShowResult expected)
    {
        var player = StartWithAnAgent();
        var failed = new List<AdService.V2PShowResult>();
        GameHost.Resolve<UIState>().FailedAds.Subscribe(failed.Add);
        // The next ad ends skipped or failed, so FailedAds gets the matching result and no cat
        // time or lifetime ad is counted.
        Advertisement.NextResult = shown;

        GameHost.Find<AdManager>().ShowCatAd();
        EngineHost.Run(0.3f, 0.1f);

        Assert.Equal(new[] { expected }, failed);
        Assert.Equal(0f, player.CatTimer.Value);
        Assert.Equal(0, player.AdsInLifetime);
    }
}
