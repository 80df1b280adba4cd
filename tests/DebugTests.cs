/*
 * Exercises DebugManager's actions inside a running Main scene. Start loads Main, runs one
 * simulated second in 0.1-second steps so the scene is set up, and finds the manager. Tests write
 * PlayerData directly, call a debug action, and check coins, the language reload, the earning rate
 * after a reload, and a save reset.
 */
using System;
using System.Linq;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// DebugManager's buttons in the running Main scene.
public class DebugTests
{
    static DebugManager Start()
    {
        Play.Main();
        EngineHost.Run(1f, 0.1f);
        return GameHost.Find<DebugManager>();
    }

    [Theory]
    [InlineData(1000, 2, 7000)] // three times the coins, twice
    [InlineData(10, 1, 60)]     // at least 50
    public void AddCoinsGivesThreeTimesTheCoinsPerStep(long coins, long times, long expected)
    {
        DebugManager debug = Start();
        PlayerData player = GameHost.Resolve<PlayerData>();
        player.Coins.Value = coins;
        debug.AddCoins(times);
        Assert.Equal((BigDouble)expected, player.Coins.Value);
    }

    [Fact]
    public void ChoosingALanguageReloadsMainWithItsTexts()
    {
        DebugManager debug = Start();
        Assert.Equal("Basement Club", LocationName());

        // Selecting the "de" entry in the dropdown is enough to change the language and reload
        // Main.
        debug.LanguageDropdown.value = debug.LanguageDropdown.options.FindIndex(o => o.text == "de");
        Assert.True(GameHost.RunUntilMain(), "Main not reloaded");
        EngineHost.Run(1f, 0.1f);
        // The reload builds a new scene, so a new DebugManager instance is found.
        Assert.NotSame(debug, GameHost.Find<DebugManager>());
        Assert.Equal("de", GameHost.Resolve<PlayerData>().Language);
        Assert.Equal("Kellerclub", LocationName());
    }

    [Fact]
    public void AReloadOfMainLeavesOneGameEarning()
    {
        DebugManager debug = Start();
        PlayerData player = GameHost.Resolve<PlayerData>();
        GameHost.Resolve<TutorialService>().SkipAllTutorials();
        player.SlotStates[0].InvestmentLevel.Value = 1;
        // Measures the PrestigeLikes gained over 60 simulated seconds.
        Func<BigDouble> minute = () =>
        {
            BigDouble likes = player.PrestigeLikes.Value;
            EngineHost.Run(60f, 0.1f);
            return player.PrestigeLikes.Value - likes;
        };
        BigDouble before = minute();

        debug.ChangeLanguage("de");
        Assert.True(GameHost.RunUntilMain(), "Main not reloaded");
        // With zero decimal places, the rate after the reload must match the rate before it, so an
        // extra game still earning after the reload would show up here.
        Assert.Equal(before.ToDouble(), minute().ToDouble(), 0);
    }

    [Fact]
    public void ResetSaveStartsAgainAsANewPlayer()
    {
        DebugManager debug = Start();
        GameHost.Resolve<PlayerData>().Coins.Value = 1000;
        debug.ResetSave();
        // After the reset, the restarted game must hold zero coins and zero retained days.
        PlayerData player = SaveTests.MainAfterRestart();
        Assert.Equal((BigDouble)0, player.Coins.Value);
        Assert.Equal(0, player.DaysRetained.Value);
    }

    // The map's name of the first location.
    static string LocationName() =>
        Play.All<Text>().Single(t => t.name == "LocationName" && t.transform.parent.name == "Location_Nightclub_1(Clone)").text;
}
