/*
 * Plays rewarded video ads through Unity Ads: injection initializes the SDK with the settings' app
 * id, in test mode for debug builds, and readiness and playback use one placement.
 */
using System;
using UnityEngine.Advertisements;
using Zenject;

/// <summary>
/// Ad provider over the Unity Ads network; bound by MainDependencyInstaller.
/// </summary>
public class UnityAdProvider : AdProvider
{
    const string RewardedPlacement = "rewardedVideo";

    [Inject] GameSettings settings;

    [Inject]
    void Init()
    {
        Advertisement.Initialize(settings.UnityAdsAppId, settings.DebugBuild);
    }

    public override bool IsReady()
    {
        return Advertisement.IsReady(RewardedPlacement);
    }

    protected override void Play()
    {
        // The result is mapped by its name, so a name that V2PShowResult lacks makes Enum.Parse
        // throw.
        Advertisement.Show(RewardedPlacement, new ShowOptions {
            resultCallback = result => Finish(Enum.Parse<AdService.V2PShowResult>(result.ToString()))
        });
    }
}
