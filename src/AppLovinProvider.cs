using Zenject;

/// <summary>
/// Ad provider over the AppLovin network; bound by MainDependencyInstaller.
/// </summary>
public class AppLovinProvider : AdProvider
{
    const string AdUnitId = "YOUR_APPLOVIN_AD_UNIT_ID";

    bool rewarded;

    [Inject]
    void Init()
    {
        MaxSdkCallbacks.OnRewardedAdReceivedRewardEvent += (adUnitId, reward) => rewarded = true;
        // A hidden ad is over: the next one is loaded, and only a granted reward counts as watched.
        MaxSdkCallbacks.OnRewardedAdHiddenEvent += adUnitId => {
            MaxSdk.LoadRewardedAd(AdUnitId);
            Finish(rewarded ? AdService.V2PShowResult.Finished : AdService.V2PShowResult.Skipped);
        };
        MaxSdk.InitializeSdk();
        MaxSdk.LoadRewardedAd(AdUnitId);
    }

    public override bool IsReady()
    {
        return MaxSdk.IsRewardedAdReady(AdUnitId);
    }

    protected override void Play()
    {
        rewarded = false;
        MaxSdk.ShowRewardedAd(AdUnitId);
    }
}
