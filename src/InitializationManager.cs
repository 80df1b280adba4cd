using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

/// <summary>
/// The Initialize scene: logs in to PlayFab with the device's id (a new id makes a new player),
/// takes the server's time, loads the player through PlayerDataInitializer, signs in to the social
/// platform, then loads "Main".
/// A network or server error is tried again after RETRY_SECONDS; an app version below the
/// minimum (or any other failure) stops here.
/// </summary>
public class InitializationManager : MonoBehaviour
{
    /// <summary>
    /// Set when a start or a save met a network error; it stays set once a start succeeds.
    /// </summary>
    public static bool EncounteredNetworkError;

    public const float RETRY_SECONDS = 3f;

    [Inject]
    private PlayFabClient playFabClient;
    [Inject]
    private ExternalTimeService timeService;
    [Inject]
    private PlayerDataInitializer playerDataInitializer;
    [Inject]
    private StringCache cache;
    [Inject]
    private PlayerData player;
    [Inject]
    private AccountLinkService accountLinkService;

    private void Start()
    {
        Login();
    }

    private void Login()
    {
        string playFabId = null;
        JSONObject payload = null;
        playFabClient.LoginWithCustomID(AndroidDeviceID.GetID())
            .Do(login =>
            {
                playFabId = login.asString("PlayFabId", () => null);
                payload = login.asJSONObject("InfoResultPayload", JSONObject.Type.OBJECT);
                cache.Set("Settings", payload.asJSONObject("TitleData", JSONObject.Type.OBJECT).asString("Settings", () => null));
            })
            .SelectMany(_ => playFabClient.GetTime())
            .Do(timeService.ValidateWithCloudTime)
            .SelectMany(_ => playerDataInitializer.InitPlayerDataAndClaimSession(payload))
            .Subscribe(_ =>
            {
                player.playerId = playFabId;
                accountLinkService.AuthToSocialPlatform();
                SceneManager.LoadScene("Main");
            }, OnStartFailed)
            .AddTo(this);
    }

    private void OnStartFailed(Exception e)
    {
        if (!(e is WWWErrorException || e is PlayFabException))
        {
            // A VersionMismatchException lands here: the player must update the app.
            Debug.LogError("Start stopped: " + e);
            return;
        }
        Debug.LogWarning("Start failed, trying again in " + RETRY_SECONDS + "s: " + e.Message);
        EncounteredNetworkError = true;
        Observable.Timer(TimeSpan.FromSeconds(RETRY_SECONDS)).Subscribe(_ => Login()).AddTo(this);
    }
}
