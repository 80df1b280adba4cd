/*
 * Binds the cat-ad world widgets to CatAdRunner streams once injection completes, tying each
 * subscription's lifetime to this component. The running indicator shows while an ad is available
 * or the event is on. The entry button is clickable when an ad is available and visible only at
 * profit level 0, and the timer and multiplier texts mirror the runner's strings.
 */
using Ext;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class CatAdWorldManager : MonoBehaviour {

    [Inject]
    CatAdRunner catRunner;

    [SerializeField]
    GameObject CatRunning;
    [SerializeField]
    Button CatEntry;
    [SerializeField]
    GameObject CatTimer;
    [SerializeField]
    Text CatTimerText;
    [SerializeField]
    Text CatMultiplierText;

    [Inject]
    void Init() {
        catRunner.CatAdAvailable
            .CombineLatest<bool, bool, bool>(catRunner.CatEventOn, (available, isOn) => available || isOn)
            .SubscribeToActive(CatRunning)
            .AddTo(this);

        catRunner.CatAdAvailable
            .SubscribeToInteractable(CatEntry)
            .AddTo(this);

        catRunner.CatProfitLevel
            .Select(l => l == 0)
            .SubscribeToActive(CatEntry.gameObject)
            .AddTo(this);

        catRunner.CatEventOn
            .Subscribe(isOn => { CatTimer.SetActive(isOn); })
            .AddTo(this);

        catRunner.TimerText
            .SubscribeToText(CatTimerText)
            .AddTo(this);
        catRunner.CatProfitMultiplierText
            .SubscribeToText(CatMultiplierText)
            .AddTo(this);
    }

    /// <summary>
    /// Converts seconds to hours; for example, 5400 seconds gives 1.5.
    /// </summary>
    public static double hours(float seconds) {
        return TimeSpan.FromSeconds(seconds).TotalHours;
    }
}
