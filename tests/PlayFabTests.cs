using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.Stub;
using UniRx;
using UnityEngine;
using Xunit;
using Zenject;

// PlayFabClient, PlayFabSaveLoad and PlayerDataLoader against the PlayFab stand-in server.
public class PlayFabTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh server whose Calls the
    /// test can count.
    /// </summary>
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

    /// <summary>
    /// Subscribes, then steps the engine at most 100 frames until a value or an error arrives. It
    /// fails with "no answer" otherwise, and rethrows an error so that Assert.Throws can catch it.
    /// </summary>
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
        // PopulatePlayerData reads the login reply's InfoResultPayload.UserData, so the player
        // holds whatever the server stored for device-a.
        project.Resolve<PlayFabSaveLoad>().PopulatePlayerData(player, login.asJSONObject("InfoResultPayload", JSONObject.Type.OBJECT).asJSONObject("UserData", JSONObject.Type.OBJECT));
        return player;
    }

    [Fact]
    public void ASlotStateWithZeroCountersLoadsBackAsZero()
    {
        var loader = project.Resolve<StateLoader>();
        // Loading an empty array still yields at least one slot state, so index 0 exists.
        var state = loader.LoadSlotStates(new JSONObject(JSONObject.Type.ARRAY))[0];
        state.InvestmentLevel.Value = 3;
        var json = state.toJSON();
        // A zero UnlockedTimes is left out of the JSON, so the round trip below checks that it
        // comes back as 0.
        Assert.False(json.HasField("UnlockedTimes"));
        var back = loader.parseSlotState(new JSONObject(json.ToString()));
        Assert.Equal((3L, 0L, state.Agent), (back.InvestmentLevel.Value, back.UnlockedTimes.Value, back.Agent));
        // An agent the configuration no longer has saves as none.
        var gone = loader.parseSlotState(new JSONObject("{\"Slot\":9,\"Agent\":\"gone\"}")).toJSON();
        Assert.Equal("{\"Slot\":9,\"Agent\":null}", gone.ToString());
    }

    [Fact]
    public void SavesAskedForWhileOneRunsCollapseIntoOneMore()
    {
        var player = LoggedInPlayer();
        var saveLoad = project.Resolve<PlayFabSaveLoad>();
        foreach (string reason in new[] { "a", "b", "c" })
            saveLoad.Save(player, reason);
        EngineHost.Run(1f);
        Assert.Equal(2, server.Calls.Count(c => c == "UpdateUserData"));
    }

    [Fact]
    public void ASecondDeviceClaimingThePlayerMakesTheFirstOnesSaveFail()
    {
        var first = project.Resolve<PlayFabClient>();
        var second = new PlayFabClient();
        // The container injects the second client, so it is wired like the first but keeps its own
        // session.
        project.Inject(second);
        foreach (PlayFabClient client in new[] { first, second })
        {
            Await(client.LoginWithCustomID("device-a"));
            // The second device claims the session last and so holds it. The first client's update
            // below is then rejected, while the second's completes without throwing.
            Await(client.ClaimSession());
        }

        var none = new Dictionary<string, JSONObject>();
        var e = Assert.Throws<PlayFabException>(() => Await(first.UpdatePlayerData(none, new Dictionary<string, int>(), 7)));
        Assert.Equal(PlayFabError.INVALID_SESSION_TICKET, e.error);
        Await(second.UpdatePlayerData(none, new Dictionary<string, int>(), 7));
    }
}
