using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Shows rewarded ads by placement through the first ad network that has one ready, asked in the
/// order MainDependencyInstaller binds them, and reports what became of them.
/// </summary>
public class AdService
{
    public enum V2PShowResult
    {
        Finished,
        Skipped,
        Failed,
        Started
    }

    [Inject] UnityAdProvider unityAds;
    [Inject] AdColonyProvider adColony;
    [Inject] AppLovinProvider appLovin;
    [Inject] ChartboostDirectProvider chartboostDirect;
    [Inject] ChartboostXPromoProvider chartboostXPromo;
    [Inject] ChartboostProvider chartboost;
    [Inject] VungleAdProvider vungle;
    [Inject(Id = "Root")] GameObject root;

    AdProvider[] providers;

    /// <summary>
    /// An ad that began to show (result Started).
    /// </summary>
    public Subject<AdEvent> AdStarted = new Subject<AdEvent>();
    public Subject<AdEvent> AdsWatched = new Subject<AdEvent>();
    public Subject<AdEvent> AdsFailed = new Subject<AdEvent>();

    /// <summary>
    /// The result of the last ad shown (null before the first); a subscriber gets it at once.
    /// </summary>
    public ReactiveProperty<AdEvent> AdResults = new ReactiveProperty<AdEvent>();

    /// <summary>
    /// True while an ad can be shown; the networks load ads on their own, so it is asked once a second.
    /// </summary>
    public ReactiveProperty<bool> AdReady = new ReactiveProperty<bool>(false);

    [Inject]
    void Init()
    {
        providers = new AdProvider[] { unityAds, adColony, appLovin, chartboostDirect, chartboostXPromo, chartboost, vungle };
        Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(0L)
            .Subscribe(_ => AdReady.Value = providers.Any(p => p.IsReady()))
            .AddTo(root);
    }

    /// <summary>
    /// A finished ad goes to AdsWatched, a skipped or failed one to AdsFailed, either then to
    /// AdResults; with no network ready the ad fails at once.
    /// </summary>
    public void ShowAd(AdPlacement placement)
    {
        var provider = providers.FirstOrDefault(p => p.IsReady());
        if (provider == null) {
            Report(placement, V2PShowResult.Failed);
            return;
        }
        AdStarted.OnNext(new AdEvent(placement, V2PShowResult.Started));
        provider.Show(result => Report(placement, result));
    }

    void Report(AdPlacement placement, V2PShowResult result)
    {
        var adEvent = new AdEvent(placement, result);
        (result == V2PShowResult.Finished ? AdsWatched : AdsFailed).OnNext(adEvent);
        AdResults.Value = adEvent;
    }
}
