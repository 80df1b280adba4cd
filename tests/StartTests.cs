using System;
using System.Linq;
using PlayFab.Stub;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The start as the example does it: Initialize logs in to the PlayFab stand-in and loads Main.
public class StartTests
{
    [Fact]
    public void MainStartsWithThePlayerTheServerHolds()
    {
        PlayerData player = Play.Main("{\"CatDuration\":1234}");
        PlayFabAccount account = GameHost.Server.Accounts.Single();
        // Here the title's "Settings" JSON overrides only CatDuration.
        Assert.Equal(1234f, GameHost.Resolve<GameSettings>().CatDuration);
        Assert.Equal(account.PlayFabId, player.playerId);
        Assert.NotEqual(0L, player.InstallTime);
        // Before a cloud sync the clock is the device's.
        Assert.InRange(new ExternalTimeService().NowUTC(), DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(1));

        account.UserData["Currencies"] = "{\"Gems\":77}";
        account.DisplayName = "Tester";
        // Booting again on the same server logs in as the same device, so no second account is
        // created.
        player = Play.Main(server: GameHost.Server);
        Assert.Single(GameHost.Server.Accounts);
        Assert.Equal(77L, player.Gems.Value);
        Assert.Equal("Tester", player.Avatar.DisplayName.Value);
    }

    [Fact]
    public void AnAppBelowTheMinimumVersionStopsAtInitialize()
    {
        var server = new PlayFabServer();
        server.TitleData["Settings"] = "{\"MinimumSupportedVersionAndroid\":\"2.0\"}";
        string log = Play.Log(() =>
        {
            // The callback sets the app version during boot, so Initialize sees 1.9.9, which is
            // below the 2.0 minimum.
            GameHost.Boot(server, () => EngineHost.ApplicationVersion = "1.9.9");
            Assert.False(GameHost.RunUntilMain(20f), "Main reached");
        });
        Assert.Equal("Initialize", SceneManager.GetActiveScene().name);
        Assert.Contains(nameof(VersionMismatchException), log);
        // The version mismatch is not retried, so there is exactly one login.
        Assert.Equal(1, server.Calls.Count(c => c == "LoginWithCustomID"));
    }

    [Fact]
    public void AStartThatMeetsAServerErrorTriesAgain()
    {
        var server = new PlayFabServer();
        // Only the first GetTime fails, so the retried start logs in a second time and reaches
        // Main.
        server.FailNext("GetTime");
        InitializationManager.EncounteredNetworkError = false;
        try
        {
            Play.Main(server: server);
            Assert.True(InitializationManager.EncounteredNetworkError);
            Assert.Equal(2, server.Calls.Count(c => c == "LoginWithCustomID"));
        }
        finally
        {
            InitializationManager.EncounteredNetworkError = false;
        }
    }
}
