using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using PlayFab.Stub;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

// PlayFabClient, PlayFabSaveLoad and PlayerDataLoader against the PlayFab stand-in server.
public class PlayFabTests
{
    readonly PlayFabServer server = new PlayFabServer();
    readonly DiContainer project;

    public PlayFabTests()
    {
        EngineHost.Reset();
        GameObject prefab = EngineHost.NewPrefab("ProjectContext");
        prefab.AddComponent<ProjectContext>();
        prefab.AddComponent<ProjectDependencyInstaller>();
        EngineHost.RegisterPrefab("ProjectContext", prefab);
        ObservableWWW.RegisterHandler(new GameSettings().PlayFabUrl.Split('/')[2], server.Handle);
        project = ProjectContext.Instance.Container;
    }

    static T Await<T>(IObservable<T> observable)
    {
        T result = default(T);
        Exception error = null;
        bool done = false;
        observable.Subscribe(v => { result = v; done = true; }, e => { error = e; done = true; });
        for (int i = 0; i < 100 && !done; i++)
            EngineHost.Step();
        Assert.True(done, "no answer");
        if (error != null)
            throw error;
        return result;
    }

    PlayerData LoggedInPlayer()
    {
        var login = Await(project.Resolve<PlayFabClient>().LoginWithCustomID("device-a"));
        var player = project.Resolve<PlayerData>();
        project.Resolve<PlayFabSaveLoad>().PopulatePlayerData(player, login.asJSONObject("InfoResultPayload", JSONObject.Type.OBJECT).asJSONObject("UserData", JSONObject.Type.OBJECT));
        return player;
    }

    [Fact]
    public void ATakenDisplayNameAnswersPlayFabException()
    {
        server.Accounts.Add(new PlayFabAccount { PlayFabId = "B", CustomId = "device-b", DisplayName = "Star" });
        var client = project.Resolve<PlayFabClient>();
        Await(client.LoginWithCustomID("device-a"));
        var e = Assert.Throws<PlayFabException>(() => Await(client.UpdateUserDisplayName("Star")));
        Assert.Equal(PlayFabError.NICKNAME_NOT_AVAILABLE, e.error);
        Assert.Equal("Star2", Await(client.UpdateUserDisplayName("Star2")).asString("DisplayName", () => null));
    }

    [Fact]
    public void ASavedPlayerLoadsBackEqual()
    {
        var player = LoggedInPlayer();
        player.Coins.Value = new BigDouble(4.5e300) * new BigDouble(1e200);
        player.Gems.Value = 42;
        player.Level.LevelNumber.Value = 21;
        player.Level.StageNumber.Value = 3;
        player.SlotStates[1].InvestmentLevel.Value = 5;
        player.SlotStates[1].UnlockedTimes.Value = 2;
        player.OwnedItems.Add("hat_1");
        player.CatTimer.Value = 12.5f;
        player.RideTimer.Value = 3f;
        player.Avatar.gender = Avatar.Gender.MALE;
        player.Avatar.EquippedItems[EquippableItemType.Hair] = "hair_2";
        player.PlayerGoalStates = new Dictionary<int, PlayerGoalState> { { 2, new PlayerGoalState { AgentName = "a", TargetAmount = 1e5, CreatedTimeStamp = 7 } } };
        player.PrestigeBosses.Add(new Avatar { gender = Avatar.Gender.MALE });
        Assert.True(Await(project.Resolve<PlayFabSaveLoad>().SaveToCloud(player)));

        var stored = server.FindByCustomId("device-a").UserData;
        var records = new JSONObject(JSONObject.Type.OBJECT);
        foreach (var value in stored)
        {
            var record = new JSONObject();
            record.AddField("Value", value.Value);
            records.AddField(value.Key, record);
        }
        var fresh = new PlayerData(0);
        project.Resolve<PlayFabSaveLoad>().PopulatePlayerData(fresh, records);

        foreach (var group in project.Resolve<PlayerDataLoader>().getGroupedJson(fresh))
            Assert.Equal(stored[group.Key], group.Value.ToString());
        Assert.Equal(player.Coins.Value, fresh.Coins.Value);
        Assert.Equal(5L, fresh.SlotStates.Single(s => s.Slot == player.SlotStates[1].Slot).InvestmentLevel.Value);
        Assert.Equal(player.SlotStates.Count, fresh.SlotStates.Count);
        Assert.Equal("hair_2", fresh.Avatar.EquippedItems[EquippableItemType.Hair]);
        Assert.Equal(42L, fresh.Gems.Value);
        Assert.Equal(0, server.FindByCustomId("device-a").Statistics["Followers"]);
    }

    [Fact]
    public void ASlotStateWithZeroCountersLoadsBackAsZero()
    {
        var loader = project.Resolve<StateLoader>();
        var state = loader.LoadSlotStates(new JSONObject(JSONObject.Type.ARRAY))[0];
        state.InvestmentLevel.Value = 3;
        var json = state.toJSON();
        Assert.False(json.HasField("UnlockedTimes"));
        var back = loader.parseSlotState(new JSONObject(json.ToString()));
        Assert.Equal((3L, 0L, state.Agent), (back.InvestmentLevel.Value, back.UnlockedTimes.Value, back.Agent));
        Assert.True(back.Active.Value);
    }

    [Fact]
    public void AFailedSaveReportsFalseAndSavesWhileOneRunsCollapse()
    {
        var player = LoggedInPlayer();
        var saveLoad = project.Resolve<PlayFabSaveLoad>();
        var outcomes = new List<bool>();
        saveLoad.LastOperationSuccessful.Subscribe(outcomes.Add);
        server.FailNext("UpdateUserData");
        saveLoad.Save(player, "test");
        EngineHost.Run(1f);
        Assert.Equal(new[] { false }, outcomes);

        server.Calls.Clear();
        saveLoad.Save(player, "a");
        saveLoad.Save(player, "b");
        saveLoad.Save(player, "c");
        EngineHost.Run(1f);
        Assert.Equal(new[] { false, true, true }, outcomes);
        Assert.Equal(2, server.Calls.Count(c => c == "UpdateUserData"));
    }

    [Fact]
    public void ASecondDeviceClaimingThePlayerMakesTheFirstOnesSaveFail()
    {
        var first = project.Resolve<PlayFabClient>();
        Await(first.LoginWithCustomID("device-a"));
        Await(first.ClaimSession());
        var second = new PlayFabClient();
        project.Inject(second);
        Await(second.LoginWithCustomID("device-a"));
        Await(second.ClaimSession());

        var none = new Dictionary<string, JSONObject>();
        var e = Assert.Throws<PlayFabException>(() => Await(first.UpdatePlayerData(none, new Dictionary<string, int>(), 7)));
        Assert.Equal(PlayFabError.INVALID_SESSION_TICKET, e.error);
        Await(second.UpdatePlayerData(none, new Dictionary<string, int> { { "Followers", 3 } }, 7));
        Assert.Equal(3, server.FindByCustomId("device-a").Statistics["Followers"]);
    }

    [Fact]
    public void AStartThatMeetsAServerErrorTriesAgainAndLoadsMain()
    {
        EngineHost.RegisterScene("Initialize", () =>
        {
            new GameObject("SceneContext").AddComponent<SceneContext>();
            new GameObject("InitializationManager").AddComponent<InitializationManager>();
        });
        EngineHost.RegisterScene("Main", () => { });
        InitializationManager.EncounteredNetworkError = false;
        server.FailNext("GetTime");
        SceneManager.LoadScene("Initialize");
        EngineHost.Run(InitializationManager.RETRY_SECONDS + 1f);
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        Assert.True(InitializationManager.EncounteredNetworkError);
        Assert.Equal(2, server.Calls.Count(c => c == "LoginWithCustomID"));
        Assert.Equal(server.Accounts.Single().PlayFabId, project.Resolve<PlayerData>().playerId);
        Assert.NotEqual(0L, project.Resolve<PlayerData>().InstallTime);
    }
}
