using Big;
using UniRx;

/// <summary>
/// The player's taps on the stream and how intense the tapping is.
/// </summary>
public class TappingService
{
    public Subject<Unit> Taps = new Subject<Unit>();
    public ReactiveProperty<float> TappingIntensity = new ReactiveProperty<float>(0f);
    public ReactiveProperty<float> TappingIntensityCurve = new ReactiveProperty<float>(0f);
    public BigDouble AverageLikesFromTap = 0L;
}
