using System.Linq;
using Big;
using PlayFab.Stub;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// DebugManager's buttons in the running Main scene.
public class DebugTests
{
    static DebugManager Start(PlayFabServer server = null)
    {
        GameHost.Boot(server);
        Assert.True(GameHost.RunUntilMain(), "Main not reached");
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

        debug.LanguageDropdown.value = debug.LanguageDropdown.options.FindIndex(o => o.text == "de");
        Assert.True(GameHost.RunUntilMain(), "Main not reloaded");
        EngineHost.Run(1f, 0.1f);
        Assert.NotSame(debug, GameHost.Find<DebugManager>());
        Assert.Equal("de", GameHost.Resolve<PlayerData>().Language);
        Assert.Equal("Kellerclub", LocationName());
    }

    // The map's name of the first location.
    static string LocationName() => SceneManager.GetActiveScene().GetRootGameObjects()
        .SelectMany(r => r.GetComponentsInChildren<Text>(true))
        .Single(t => t.name == "LocationName" && t.transform.parent.name == "Location_Nightclub_1(Clone)").text;

    [Theory]
    [InlineData("Newcomer", "Newcomer")]
    [InlineData("Taken", "")] // refused by the server: the name stays
    public void RenamingTakesTheNameTheServerAccepts(string name, string expected)
    {
        var server = new PlayFabServer();
        server.Accounts.Add(new PlayFabAccount { PlayFabId = "other", CustomId = "other", DisplayName = "Taken" });
        DebugManager debug = Start(server);
        PlayerData player = GameHost.Resolve<PlayerData>();
        player.Avatar.DisplayName.Value = "";
        debug.SetCharacterName(name);
        EngineHost.Run(1f, 0.1f);
        Assert.Equal(expected, player.Avatar.DisplayName.Value);
    }
}
