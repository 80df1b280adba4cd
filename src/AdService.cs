using UniRx;

/// <summary>
/// Shows rewarded ads by placement and reports what became of them.
/// </summary>
public class AdService
{
    public enum V2PShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public Subject<AdEvent> AdStarted = new Subject<AdEvent>();
    public Subject<AdEvent> AdsWatched = new Subject<AdEvent>();
    public Subject<AdEvent> AdsFailed = new Subject<AdEvent>();

    /// <summary>
    /// The result of the last ad shown (null before the first); a subscriber gets it at once.
    /// </summary>
    public ReactiveProperty<AdEvent> AdResults = new ReactiveProperty<AdEvent>();

    /// <summary>
    /// True while an ad can be shown.
    /// </summary>
    public ReactiveProperty<bool> AdReady = new ReactiveProperty<bool>(false);

    public void ShowAd(AdPlacement placement)
    {
    }
}
