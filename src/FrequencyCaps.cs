using System;
using System.Linq;
using UniRx;
using Zenject;

/// <summary>
/// How often each ad placement may be shown: Resources/ad_caps.tsv gives a placement's most ads
/// within a number of hours, counted over the player's ad history (BaseData.AdsWatched); a
/// placement not in the table is not capped.
/// </summary>
public class FrequencyCaps
{
    [Inject] BaseData player;
    [Inject] TimeService timeService;

    /// <summary>
    /// True while the caps allow an ad for the placement; asked again once a second, as ads are
    /// watched and older ones leave the window.
    /// </summary>
    public IObservable<bool> placementEnabledByCapping(AdPlacement placement)
    {
        var cap = TSVParser.parser.parseResource("ad_caps").Skip(1).FirstOrDefault(line => line[0] == placement.ToString());
        if (cap == null) {
            return Observable.Return(true);
        }
        int maxAds = cap.asInt(1, cap.toError<int>());
        long window = TimeSpan.FromHours(cap.asFloat(2, cap.toError<float>())).Ticks;
        return Observable.Interval(TimeSpan.FromSeconds(1)).StartWith(0L)
            .Select(_ => player.AdsWatched.Count(ad => ad.placement == placement && timeService.NowTicks() - ad.time < window) < maxAds)
            .DistinctUntilChanged();
    }
}
