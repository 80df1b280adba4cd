using Big;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's taps on the stream and how intense the tapping is. Each tap (TouchDetector sends
/// them to Taps) gives likes and raises the intensity, which falls back over time.
/// </summary>
public class TappingService
{
    /// <summary>
    /// The intensity falls by the increment of this many taps a second, so tapping faster raises it.
    /// </summary>
    const float TapsPerSecondHeld = 4f;

    [Inject] GameService game;
    [Inject] RewardService rewards;
    [Inject] GameSettings settings;
    [Inject(Id = "Root")] GameObject root;

    public Subject<Unit> Taps = new Subject<Unit>();
    /// <summary>From 0 to 1.</summary>
    public ReactiveProperty<float> TappingIntensity = new ReactiveProperty<float>(0f);
    /// <summary>The intensity eased out (rises fast at first), from 0 to 1.</summary>
    public ReactiveProperty<float> TappingIntensityCurve = new ReactiveProperty<float>(0f);

    /// <summary>
    /// The likes a tap gives: MinimumLikesPerTap, or TappingLPSMultiplier of the earnings per
    /// second when that is more.
    /// </summary>
    public BigDouble AverageLikesFromTap
    {
        get { return BigDouble.Max(settings.MinimumLikesPerTap, game.TotalEarningsPerSecond.Value * settings.TappingLPSMultiplier); }
    }

    [Inject]
    void Init()
    {
        Taps.Subscribe(_ => {
            rewards.GiveReward(new Reward { Type = RewardType.addToLikes, Amount = AverageLikesFromTap }, IncomeType.Tap);
            TappingIntensity.Value = Mathf.Min(1f, TappingIntensity.Value + settings.TappingIntensityIncrement);
        }).AddTo(root);

        Observable.EveryUpdate()
            .Where(_ => TappingIntensity.Value > 0f)
            .Subscribe(_ => TappingIntensity.Value = Mathf.Max(0f, TappingIntensity.Value - Time.deltaTime * TapsPerSecondHeld * settings.TappingIntensityIncrement))
            .AddTo(root);

        TappingIntensity.Subscribe(i => TappingIntensityCurve.Value = i * (2f - i)).AddTo(root);
    }
}
