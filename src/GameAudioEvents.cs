/*
 * Turns gameplay and settings state into queued audio events. Each tap restarts a ramp that raises
 * the shared activity value toward 1 and later lowers it back to 0, and every change of that value
 * is queued under the activity event name. The parent menu sets an ambience level, and the sound
 * and music toggles become 0/1 events. Each subscription is tied to this component's lifetime
 * through AddTo.
 */
using System;
using Big;
using UniRx;
using UnityEngine;
using Zenject;

public class GameAudioEvents : MonoBehaviour
{
    [Inject] PlayerData playerData;
    [Inject] UIState uiState;
    [Inject] TouchDetector touchDetector;
    [Inject] TappingService tappingService;

    public float ActivityFadeTimeSeconds = 1.0f;

    public string ActivityEventName = "PlayerActivity";
    public string VisualProgressionEventName = "VisualProgression";

    ReactiveProperty<float> ActivityValue = new ReactiveProperty<float>(0.0f);

    void Start()
    {
        // Switch disposes the running ramp whenever a new tap arrives, so repeated taps restart
        // the rise from the current value instead of stacking several ramps.
        tappingService.Taps
            .Select(_ => ReEntrantIncreaseAndDecrease(ActivityValue))
            .Switch()
            .Subscribe()
            .AddTo(this);
        // ActivityValue is a ReactiveProperty, so subscribing here immediately queues its initial
        // 0 as well as every later change.
        publishFloated(ActivityValue, ActivityEventName);

        // CombineLatest emits only after both menu streams have produced a value, and
        // DistinctUntilChanged stops a repeated level from being queued again.
        Observable.CombineLatest(
            uiState.ParentMenuOpen,
            uiState.MenuOpen,
                (pm, m) => menuVolume(pm, m))
            .DistinctUntilChanged()
            .Subscribe(v =>
                {
                    AudioController.Instance.QueueEvent(new AudioEvent("Ambience", v));

                }).AddTo(this);

        // Each toggle value is mapped to 1 or 0 and queued one frame after it arrives.
        playerData.SoundsOn
            .Select(isOn => isOn ? 1 : 0)
            .DelayFrame(1)
            .Subscribe(val =>
            {
                AudioController.Instance.QueueEvent(new AudioEvent("Sounds", val));

            }).AddTo(this);

        playerData.MusicOn
            .Select(isOn => isOn ? 1 : 0)
            .DelayFrame(1)
            .Subscribe(val =>
            {
                AudioController.Instance.QueueEvent(new AudioEvent("Music", val));

            }).AddTo(this);
    }
    /// <summary>
    /// Only the parent menu decides the level: None gives 1.0, Agents gives 0.5, and any other menu
    /// gives 0.
    /// </summary>
    float menuVolume(Menu parentMenu, Menu menu)
    {
        switch (parentMenu)
        {
            case Menu.None:
                return 1.0f;
            case Menu.Agents:
                return 0.5f;
            default:
                return 0.0f;
        }
    }
  

    void publishFloated(IObservable<float> stream, string eventName)
    {
        stream.Select(a => new AudioEvent(eventName, a))
            .Subscribe(evt => { AudioController.Instance.QueueEvent(evt); })
            .AddTo(this);
    }

    /// <summary>
    /// With the defaults the step is 1/4 = 0.25 every 0.25 s. From 0, StartWith makes the first
    /// step happen at once, and the value reaches 1.0 after three more ticks. Because TakeWhile
    /// checks after Do has applied the step, the rise then ends. In the second phase each tick is
    /// shifted by one second, so the first decrease comes about 1.25 s after that phase starts.
    /// Four decreases take the value back to 0. If the value is already at max, the first step
    /// leaves it at max and the decay starts at once.
    /// </summary>
    public IObservable<long> ReEntrantIncreaseAndDecrease(ReactiveProperty<float> targetProperty, float maxValue = 1.0f, float time = 1.0f, float steps = 4.0f)
    {
        float increment = maxValue / steps;
        return Observable.Concat(
            Observable.Interval(TimeSpan.FromSeconds(time / steps))
            .StartWith(1)
            .Do(i => targetProperty.Value = Mathf.Min(targetProperty.Value + increment, maxValue))
            .TakeWhile(i => targetProperty.Value < maxValue),

            Observable.Interval(TimeSpan.FromSeconds(time / steps)).Delay(TimeSpan.FromSeconds(1.0))
            .Do(i => targetProperty.Value = Mathf.Max(0.0f, targetProperty.Value - increment))
            .TakeWhile(i => targetProperty.Value > 0.0f));

    }
}
