/*
 * Prepares player data from a login payload. Initialize only turns off Android JNI debugging.
 * InitPlayerDataAndClaimSession first applies settings overrides from title data and checks the
 * app version, which can throw. It then claims a session, and for each value the session emits it
 * sets install timestamps on a first run and copies the saved user data and display name into
 * PlayerData.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class PlayerDataInitializer : IInitializable
{
    [Inject] private PlayerData player;
    [Inject] private PlayerDataLoader playerDataLoader;
    [Inject] private PlayFabSaveLoad saveLoad;
    [Inject] private PlayFabClient playFabClient;
    [Inject] private TimeService timeService;
    [Inject] private GameSettings settings;
    [Inject(Id = "Root")] private GameObject root;

    private ReactiveProperty<bool> socialPlatformInitialized = new ReactiveProperty<bool>(false);

    public void Initialize()
    {
        disableAndroidDebug();
    }

    public IObservable<bool> InitPlayerDataAndClaimSession(JSONObject infoResultPayload)
    {
        // Reads TitleData.Settings as an escaped JSON string, defaulting to "{}" so that nothing
        // is overridden. This runs before CheckVersion, so an overridden minimum version is the
        // one checked.
        OverrideSettings(new JSONObject(JSONExtracting.asString(JSONExtracting.asJSONObject(infoResultPayload, "TitleData", JSONObject.Type.OBJECT), "Settings", () => "{}").JSONUnescape()));
        CheckVersion();
            
        var userData = JSONExtracting.asJSONObject(infoResultPayload, "UserData", JSONObject.Type.OBJECT);
        var displayName = JSONExtracting.asString(JSONExtracting.asJSONObject(JSONExtracting.asJSONObject(infoResultPayload, "AccountInfo", JSONObject.Type.OBJECT), "TitleInfo", JSONObject.Type.OBJECT), "DisplayName", () => string.Empty);
        
        return playFabClient.ClaimSession().Do(_ =>
        {
            // The first Do runs before the second for each value, so timestamps are set before the
            // saved data is applied.
            EnsureValidInitialTimestamps();
        }).Do(_ =>
        {
            ProcessUserInfo(userData, displayName);
        });
    }

    private void CheckVersion()
    {
        // System.Version compares each part as a number, so 1.10.0 ranks above 1.9.0. A malformed
        // version string throws here.
        var currentVersion = new Version(version());
        var minVersion = new Version(settings.MinimumSupportedVersion);

        if (currentVersion < minVersion)
        {
            throw new VersionMismatchException("CURRENT: " + version() + ", MINIMUM: " + settings.MinimumSupportedVersion);
        }
    }

    private void OverrideSettings(JSONObject overrideSettings)
    {
        GameSettings.JSONToSettings(settings, overrideSettings, settings);
    }

    private void ProcessUserInfo(JSONObject userInfo, string displayName)
    {
        saveLoad.PopulatePlayerData(player, userInfo);
        player.Avatar.DisplayName.Value = displayName;
        // A new avatar (or one whose gender was switched) wears its gender's default items and no outfit.
        if (player.Avatar.EquippedItems.Count == 0)
        {
            foreach (EquippableItemData item in EquippableItemParser.ParseEquippableItems(player.Avatar.gender).Values)
            {
                if (item.tags.Contains(EquippableItemData.TAG_DEFAULT))
                {
                    // Items are stored by type, so when two default items share a type, the one
                    // parsed later wins.
                    player.Avatar.EquippedItems[item.type] = item.id;
                }
            }
            player.Avatar.EquippedItems[EquippableItemType.Outfit] = EquippableItemData.EMPTY.id;
        }
    }

    private void EnsureValidInitialTimestamps()
    {
        // An InstallTime of 0 marks a player with no recorded install, who gets the current ticks
        // as both install time and session start.
        if (player.InstallTime == 0)
        {
            var now = timeService.NowTicks();
            player.InstallTime = now;
            player.LastSessionStart.Value = now;
        }
    }

    private void disableAndroidDebug()
    {
        AndroidJNIHelper.debug = false;
    }

    private String version()
    {
        return Application.version;
    }
}
