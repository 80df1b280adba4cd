/*
 * Decides whether a device-bound PlayFab account can take on a social-platform identity, and
 * authenticates the local user with Google Play Games through Unity's Social API.
 * ResolveWithSocialAccount asks CheckSocialPlatformLink whether there is a conflict. With no
 * conflict it publishes the device player on ResolvedAccount; with one it logs in with the social
 * account and publishes both accounts on SocialAccountConflict for the caller to settle. The
 * permission fields on the injected player data are shared state: ProcessAuthentication writes
 * them after each attempt, and ShouldTryAuthFromBoot reads them to decide whether
 * AuthToSocialPlatform tries again at start-up.
 */
using System;
using System.Diagnostics;
using DorroRia.Common.Authentication;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;

public class AccountLinkService {

    [Inject]
    PlayerData player;
    [Inject]
    TimeService timeService;
    [Inject]
    PlayFabSaveLoad saveLoad;
    [Inject]
    PlayFabClient playFabClient;
    [Inject]
    GameSettings settings;

    [Inject(Id = "Root")]
    GameObject root;

    /// <summary>
    /// Both properties start with no value because Observable.Never emits nothing. Subscribers only
    /// see values pushed later with SetValueAndForceNotify, which notifies even when the same
    /// object is set again.
    /// </summary>
    public ReactiveProperty<AccountPair> SocialAccountConflict = Observable.Never<AccountPair>().ToReactiveProperty();
    public ReactiveProperty<JSONObject> ResolvedAccount = Observable.Never<JSONObject>().ToReactiveProperty();

    /// <summary>
    /// The returned stream emits the device player when there is no conflict, or the
    /// social-platform player when there is one; in the conflict case nothing goes to
    /// ResolvedAccount.
    /// </summary>
    public IObservable<JSONObject> ResolveWithSocialAccount(JSONObject devicePlayer, SocialPlatformAccountId socialAccount) {
        var devicePlayerAccounts = new PlayFabAccountIds(devicePlayer);

        return CheckSocialPlatformLink(devicePlayerAccounts, socialAccount)
            .SelectMany(conflict => {
                if (conflict) {
                    return playFabClient.LoginWithSocialAccount(socialAccount)
                        .Do(socialPlayer => {
                            SocialAccountConflict.SetValueAndForceNotify(
                                new AccountPair(devicePlayer, socialPlayer));
                        });
                } else {
                    ResolvedAccount.SetValueAndForceNotify(devicePlayer);
                    return Observable.Return(devicePlayer);
                }
            });

    }

    /// <summary>
    /// Emits true for a conflict. There is none when the social id equals the device's Facebook id
    /// or the platform is none, and there is one when the device already holds a different
    /// non-empty Facebook id. Otherwise it tries a non-forced link, and a PlayFabException from
    /// that attempt counts as a conflict.
    /// </summary>
    IObservable<bool> CheckSocialPlatformLink(PlayFabAccountIds deviceAccounts, SocialPlatformAccountId account) {
        var deviceFbId = deviceAccounts.FacebookId;
        if (account.id == deviceFbId || account.platform == SocialPlatformType.none) {
            return Observable.Return(false);
        } else if (deviceFbId != null && deviceFbId.Length > 0) {
            return Observable.Return(true);
        }
        return playFabClient.LinkSocialAccount(account, forceLink: false)
                .Select(_ => false)
                .Catch((PlayFabException pfe) => {
                    return Observable.Return(true);
                });
    }

    public void AuthToSocialPlatform() {
        if (ShouldTryAuthFromBoot()) {
            Debuggable.debug(this, "Authenticating to " + Social.Active + ".");

            if (settings.DebugBuild) {
                GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
            }
            var config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder()
                    .AddOauthScope("profile")
                    .Build();

            GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
            // Activate the Google Play Games platform
            GooglePlayGames.PlayGamesPlatform.Activate();

            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }
    /// <summary>
    /// On success the asked version is reset to "none"; on failure the current app version is
    /// recorded, so with the state false ShouldTryAuthFromBoot returns false on later boots.
    /// </summary>
    public void ProcessAuthentication(bool success, string reason) {
        if (success) {
            Debuggable.debug(this, "Authenticated to " + Social.Active + ". Checking achievements.");
            player.SocialPlatformPermissionState = true;
            player.SocialPlatformPermissionAskedVersion = "none";
        } else {
            player.SocialPlatformPermissionState = false;
            player.SocialPlatformPermissionAskedVersion = Application.version;
        }
    }
    /// <summary>
    /// Only when not authenticated are the flags cleared before re-authenticating;
    /// ProcessAuthentication overwrites them once the attempt completes.
    /// </summary>
    public void EnsureSocialAuth() {
        var reauth = !Social.localUser.authenticated;
        if (reauth) {
            player.SocialPlatformPermissionState = false;
            player.SocialPlatformPermissionAskedVersion = "none";
            Social.localUser.Authenticate(ProcessAuthentication);
        } else {
            return;
        }
    }
    /// <summary>
    /// With state true the result is true; with state false and version "none" it is true; with
    /// state false and a recorded app version it is false.
    /// </summary>
    bool ShouldTryAuthFromBoot() {
        var state = player.SocialPlatformPermissionState;
        var ver = player.SocialPlatformPermissionAskedVersion;
        var neverChecked = ver == "none";
        return state || neverChecked;
    }
}

public class AccountPair {
    public JSONObject LocalData;
    public JSONObject SocialData;
    public AccountPair(JSONObject local, JSONObject social) {
        LocalData = local;
        SocialData = social;
    }
}
