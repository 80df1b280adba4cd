using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Saves the player into PlayFab's user data (PlayerDataLoader's groups) with the Followers
/// statistic, and loads it back. One Save runs at a time: the Saves asked for meanwhile collapse
/// into one more, sent when it ends with the player as it is then. LastOperationSuccessful tells
/// each save's and load's outcome.
/// </summary>
public class PlayFabSaveLoad : SaveLoad
{
    [Inject]
    private PlayFabClient playFabClient;
    [Inject]
    private PlayerDataLoader playerDataLoader;
    [Inject]
    private TimeService timeService;

    private readonly Subject<bool> lastOperationSuccessful = new Subject<bool>();
    private bool saving;
    private PlayerData queued;

    public IObservable<bool> LastOperationSuccessful
    {
        get { return lastOperationSuccessful; }
    }

    public void Save(PlayerData player, string reason)
    {
        Debug.Log("Saving (" + reason + ")");
        if (saving)
        {
            queued = player;
            return;
        }
        saving = true;
        SaveToCloud(player).Subscribe(ok =>
        {
            saving = false;
            var next = queued;
            queued = null;
            // After a failure the game restarts; the waiting save is dropped.
            if (ok && next != null)
                Save(next, "queued");
        });
    }

    /// <summary>
    /// Answers true once saved, false when the save failed.
    /// </summary>
    public IObservable<bool> SaveToCloud(PlayerData player)
    {
        player.LastSaved = timeService.NowTicks();
        player.LastSavedBy = AndroidDeviceID.GetID();
        var statistics = new Dictionary<string, int> {
            { "Followers", player.Followers.Value },
            { "SaveFileVersion", (int)GameSettings.SAVE_FILE_VERSION },
            { "LoginTimeSeconds", (int)((player.LastSessionStart.Value - DateTime.UnixEpoch.Ticks) / TimeSpan.TicksPerSecond) },
        };
        return playFabClient.UpdatePlayerData(playerDataLoader.getGroupedJson(player), statistics, GameSettings.SAVE_FILE_VERSION)
            .Select(result =>
            {
                player.PlayFabUserDataVersion = result.asLong("DataVersion", () => player.PlayFabUserDataVersion);
                return true;
            })
            .Catch((Exception e) =>
            {
                Debug.LogWarning("Save failed: " + e.Message);
                return Observable.Return(false);
            })
            .Do(lastOperationSuccessful.OnNext);
    }

    /// <summary>
    /// Loads the player from PlayFab's user data records ({ group: { "Value": json } }); groups
    /// that are not there leave the player's values.
    /// </summary>
    public void PopulatePlayerData(PlayerData player, JSONObject userData)
    {
        try
        {
            var groups = new Dictionary<string, JSONObject>();
            foreach (var group in PlayerDataLoader.GROUPS)
            {
                var value = userData.asJSONObject(group, JSONObject.Type.OBJECT).asString("Value", () => null);
                if (value != null)
                    groups[group] = new JSONObject(value);
            }
            playerDataLoader.Populate(player, groups);
        }
        catch (Exception)
        {
            lastOperationSuccessful.OnNext(false);
            throw;
        }
    }
}
