using System;
using System.IO;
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
        var server = new PlayFabServer();
        server.TitleData["Settings"] = "{\"CatDuration\":1234}";
        GameHost.Boot(server);
        Assert.True(GameHost.RunUntilMain(), "Main not reached");
        Assert.Equal(1234f, GameHost.Resolve<GameSettings>().CatDuration);
        var player = GameHost.Resolve<PlayerData>();
        Assert.Equal(server.Accounts.Single().PlayFabId, player.playerId);
        Assert.NotEqual(0L, player.InstallTime);

        player.Gems.Value = 77;
        GameHost.Resolve<MainSaver>().Save(player, "test");
        EngineHost.Run(2f, 0.1f);
        server.Accounts.Single().DisplayName = "Tester";

        GameHost.Boot(server);
        Assert.True(GameHost.RunUntilMain(), "Main not reached on the second start");
        player = GameHost.Resolve<PlayerData>();
        Assert.Single(server.Accounts);
        Assert.Equal(77L, player.Gems.Value);
        Assert.Equal("Tester", player.Avatar.DisplayName.Value);
    }

    [Fact]
    public void AnAppBelowTheMinimumVersionStopsAtInitialize()
    {
        var server = new PlayFabServer();
        server.TitleData["Settings"] = "{\"MinimumSupportedVersionAndroid\":\"2.0\"}";
        var log = new StringWriter();
        TextWriter stderr = Console.Error;
        Console.SetError(log);
        try
        {
            GameHost.Boot(server, () => EngineHost.ApplicationVersion = "1.9.9");
            Assert.False(GameHost.RunUntilMain(20f), "Main reached");
        }
        finally
        {
            Console.SetError(stderr);
        }
        Assert.Equal("Initialize", SceneManager.GetActiveScene().name);
        Assert.Contains(nameof(VersionMismatchException), log.ToString());
        Assert.Equal(1, server.Calls.Count(c => c == "LoginWithCustomID"));
    }
}
