using ChartboostSDK;
using Zenject;

/// <summary>
/// Ad provider over the Chartboost network; bound by MainDependencyInstaller. Rewarded videos are
/// shown at the location LocationName.
/// </summary>
public class ChartboostProvider : AdProvider
{
    protected virtual string LocationName => "Rewarded";

    bool completed;

    [Inject]
    void Init()
    {
        Chartboost.didCompleteRewardedVideo += (location, reward) => completed |= location.ToString() == LocationName;
        // A dismissed video is over; only a completed one counts as watched.
        Chartboost.didDismissRewardedVideo += location => {
            if (location.ToString() == LocationName) {
                Finish(completed ? AdService.V2PShowResult.Finished : AdService.V2PShowResult.Skipped);
            }
        };
    }

    public override bool IsReady()
    {
        return Chartboost.hasRewardedVideo(CBLocation.locationFromName(LocationName));
    }

    protected override void Play()
    {
        completed = false;
        Chartboost.showRewardedVideo(CBLocation.locationFromName(LocationName));
    }
}
