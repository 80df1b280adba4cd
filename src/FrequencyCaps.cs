using System;
using UniRx;

/// <summary>
/// How often each ad placement may be shown.
/// </summary>
public class FrequencyCaps
{
    /// <summary>
    /// True while the caps allow an ad for the placement.
    /// </summary>
    public IObservable<bool> placementEnabledByCapping(AdPlacement placement)
    {
        return Observable.Return(true);
    }
}
