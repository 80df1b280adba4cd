/*
 * Boots the game and lets the start-up save and its throttle pass. It then checks what MainSaver
 * writes and what comes back after a restart. Saves are seen through the "Saving (<reason>)" lines
 * that Play.Log captures. A restart comes from MainSaver.Restart or from a failed save, after
 * which MainAfterRestart waits for the Initialize scene and runs on to Main. The static
 * InitializationManager.EncounteredNetworkError is reset in finally blocks so that later tests
 * start clean.
 */
using System;
using System.Linq;
using Analytics;
using Big;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;
using Xunit;

// MainSaver, ApplicationStateService and SessionService in the running game: saves on pause, the
// throttle, the restart through Initialize, sessions.
public class SaveTests
{
    /// <summary>
    /// Four seconds in 0.1 s steps, so that a pause in the test is not swallowed by the throttle
    /// after the app_start save.
    /// </summary>
    static PlayerData Start()
    {
        PlayerData player = Play.Main();
        EngineHost.Run(4f, 0.1f); // past the app_start save and its throttle window
        return player;
    }

    // Steps until the restart has loaded Initialize, then until Main is back (DebugTests' reset save too).
    internal static PlayerData MainAfterRestart()
    {
        // Waits at most 100 steps of 0.1 s, ten seconds of game time, for Initialize to become the
        // active scene.
        for (int i = 0; i < 100 && SceneManager.GetActiveScene().name != "Initialize"; i++)
            EngineHost.Step(0.1f);
        Assert.Equal("Initialize", SceneManager.GetActiveScene().name);
        Assert.True(GameHost.RunUntilMain(), "Main not reached after the restart");
        EngineHost.Run(0.5f, 0.1f); // the start
        return GameHost.Resolve<PlayerData>();
    }

    [Fact]
    public void APauseSavesAndWhatWasReachedComesBackAfterARestart()
    {
        var player = Start();
        // A first start is a new user. The events are cleared before the restart, so the check at
        // the end sees only what the second start logs.
        Assert.Single(Flurry.Instance.LoggedEvents, e => e.EventName == "New_User");
        player.Coins.Value = new BigDouble(1.5e40);
        player.SlotStates[2].InvestmentLevel.Value = 7;
        player.Level.LevelNumber.Value = 4;
        player.OwnedItems.Add("hat_9");
        player.RideTimer.Value = 55f;
        int sessions = player.SessionNumber.Value;

        // The pause and two steps all run inside the capture, so the save the pause causes is
        // logged there.
        string log = Play.Log(() => { EngineHost.Pause(); EngineHost.Step(); EngineHost.Step(); });
        Assert.Contains("Saving (app_pause)", log);
        EngineHost.Resume();
        Flurry.Instance.LoggedEvents.Clear();

        MainSaver.Restart();
        var back = MainAfterRestart();
        // A restart builds a new PlayerData, so every value below is read back from the save and
        // not from the old object.
        Assert.NotSame(player, back);
        Assert.Equal(player.Coins.Value, back.Coins.Value);
        Assert.Equal(7L, back.SlotStates[2].InvestmentLevel.Value);
        Assert.Equal(4L, back.Level.LevelNumber.Value);
        Assert.Contains("hat_9", back.OwnedItems);
        Assert.InRange(back.RideTimer.Value, 50f, 55f); // counting down again since the load
        Assert.Equal(sessions + 1, back.SessionNumber.Value);
        Assert.DoesNotContain(Flurry.Instance.LoggedEvents, e => e.EventName == "New_User");
    }

    [Fact]
    public void SavesWithinTheThrottleCollapseButAPurchaseSaveIsKept()
    {
        Start();
        var rewards = GameHost.Resolve<RewardService>();
        string log = Play.Log(() =>
        {
            // The first pause saves, and the pause one second later falls inside the throttle and
            // is dropped. The iap reward given during it still saves.
            EngineHost.Pause();
            EngineHost.Resume();
            EngineHost.Run(1f, 0.1f);
            EngineHost.Pause();
            rewards.GiveReward(new Reward { Type = RewardType.addToGems, Amount = 5 }, IncomeType.Iap);
            EngineHost.Run(1f, 0.1f);
        });
        // Splitting on newlines counts log lines, so exactly one app_pause save line must appear.
        Assert.Single(log.Split('\n'), l => l.Contains("Saving (app_pause)"));
        Assert.Contains("Saving (iap)", log);
    }

    [Fact]
    public void AResumeAfterAnHourStartsASessionThatReportsTheTimeAway()
    {
        var player = Start();
        int sessions = player.SessionNumber.Value;
        var sessionService = GameHost.Resolve<SessionService>();
        long played = sessionService.TicksPlayedInLifetime();
        EngineHost.Pause();
        // 3700 seconds pass with no frames, just over an hour, which is reported as "1" in
        // HoursSinceLastSession.
        EngineHost.PassTimeWithoutFrames(3700f);
        EngineHost.Resume();

        Assert.Equal(sessions + 1, player.SessionNumber.Value);
        var started = Flurry.Instance.LoggedEvents.Last(e => e.EventName == "Session_Started");
        Assert.Equal("1", started.Parameters["HoursSinceLastSession"]);
        Assert.Equal(0L, sessionService.TicksInCurrentSession());
        // Lifetime play time grows by less than a second across the pause, so the time away does
        // not count as played.
        Assert.InRange(sessionService.TicksPlayedInLifetime() - played, 0L, TimeSpan.TicksPerSecond);
    }

    [Fact]
    public void AFailedSaveRestartsFromInitializeWithTheNetworkErrorSet()
    {
        var player = Start();
        InitializationManager.EncounteredNetworkError = false;
        var outcomes = new System.Collections.Generic.List<bool>();
        // Records each value LastOperationSuccessful emits; the failed save should emit exactly
        // one false.
        GameHost.Resolve<PlayFabSaveLoad>().LastOperationSuccessful.Subscribe(outcomes.Add);
        // Only the next UpdateUserData fails, so saves after the restart go through.
        GameHost.Server.FailNext("UpdateUserData");
        try
        {
            GameHost.Resolve<MainSaver>().Save(player, "test");
            MainAfterRestart();
            Assert.Equal(new[] { false }, outcomes);
            Assert.True(InitializationManager.EncounteredNetworkError);
        }
        finally
        {
            InitializationManager.EncounteredNetworkError = false;
        }
    }
}
