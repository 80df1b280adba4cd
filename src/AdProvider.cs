using System;

/// <summary>
/// An ad network that AdService shows rewarded videos through: IsReady asks the network's SDK,
/// Show plays an ad and hands its result to done once the network reports the ad's end.
/// </summary>
public abstract class AdProvider
{
    Action<AdService.V2PShowResult> showing;

    public abstract bool IsReady();

    public void Show(Action<AdService.V2PShowResult> done)
    {
        showing = done;
        Play();
    }

    protected abstract void Play();

    /// <summary>
    /// Reports the end of the ad shown; a report while none of this provider's ads shows is dropped.
    /// </summary>
    protected void Finish(AdService.V2PShowResult result)
    {
        var done = showing;
        showing = null;
        done?.Invoke(result);
    }
}
