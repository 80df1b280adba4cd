/*
 * Runs the cat event, a countdown kept in playerData.CatTimer that raises a profit multiplier
 * while it is above zero. Watching a cat ad starts or extends the countdown. A one-second ticker
 * runs it down while the app is in the foreground, and time spent away is subtracted on startup
 * and on each resume. The remaining time maps to a profit level and multiplier, which are exposed
 * along with display texts and whether the cat ad should be offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class CatAdRunner : IInitializable {

    [Inject] AdService ads;
    [Inject] FrequencyCaps AdCaps;

    [Inject] GameSettings gameSettings;
    [Inject] PlayerData playerData;
    [Inject(Id = "Root")] GameObject root;

    [Inject] TutorialService tut;

    [Inject] ApplicationStateService applicationStateService;
    [Inject] TimeService timeService;
    [Inject] PlayerGoals goals;

    /// <summary>
    /// Starts without a value; AdvanceIdleTimer sets it to the part of the time away during which
    /// the cat timer was still running.
    /// </summary>
    public ReactiveProperty<float> LastSecsAwayWithCat = Observable.Never<float>().ToReactiveProperty();

    public IObservable<bool> CatAdAvailable;

    public const int HOURS_PER_PROFIT_LEVEL = 4;

    private List<int> Levels = new List<int>() { 0, 1, 2, 3, 4, 5 };

    public ReactiveProperty<bool> CatEventOn;

    public ReactiveProperty<int> CatProfitLevel;
    public ReactiveProperty<float> CatProfitMultiplier;

    public IObservable<string> CatProfitMultiplierText;
    public IObservable<string> TimerText;

    [Inject]
    void Init() {
        CatEventOn = playerData.CatTimer.Select(t => t > 0).DistinctUntilChanged().ToReactiveProperty();
        
        // After each resume the ticker restarts one second later; StartWith supplies a first play
        // signal so the ticker can start without any resume.
        var resumes = applicationStateService.StateTransition
            .Select(t => t.IsResuming())
            .Where(t => t)
            .Delay(TimeSpan.FromSeconds(1))
            .StartWith(true);

        var runnerPlays = resumes
            .CombineLatest(CatEventOn, (a, b) => a && b);

        var runnerStops = Observable.Merge(
            applicationStateService.StateTransition
                .Select(t => t.newState == ApplicationStateTransition.State.PAUSED)
                .Where(t => t),
            CatEventOn.Where(isOn => !isOn)
        );

        // Every runnerPlays value, true or false, starts a new ticker, and Switch drops the
        // previous one so only one ticks. A ticker started while the event is off ends before its
        // first tick, because CatEventOn hands its current false to runnerStops on subscription.
        IObservable<float> timer = runnerPlays
            .Select(_ => Observable.Interval(TimeSpan.FromSeconds(1))
                .Select(i => Mathf.Max(0f, playerData.CatTimer.Value - 1))
                .TakeUntil(runnerStops)
            ).Switch();

        timer
            .Subscribe(t => playerData.CatTimer.Value = t)
            .AddTo(root);

        CatProfitLevel = playerData.CatTimer
            .Select(CatTimerToProfitLevel)
            .DistinctUntilChanged()
            .ToReactiveProperty();

        // The multiplier is 1 while the event is off; otherwise it is the level's multiplier times
        // DurableCatMultiplier, which is read only when the event or the level changes. For
        // example, level 2 with a durable multiplier of 1.5 gives 3.
        CatProfitMultiplier = CatEventOn.CombineLatest(CatProfitLevel,
                (eventOn, cpl) => !eventOn ? 1f : CatProfitLevelToMultiplier(cpl) * playerData.DurableCatMultiplier.Value
            ).StartWith(1f)
            .ToReactiveProperty();

        // A multiplier of exactly 1 is shown as 2x; any other value is shown as is, such as 1.5x.
        CatProfitMultiplierText = 
            CatProfitMultiplier.Select(m => (m == 1f ? m + 1f : m) + "x").TakeUntilDestroy(root);
        TimerText = playerData.CatTimer.Select(HudManager.formatSeconds).DistinctUntilChanged();
        
        //---------- Cat Workings

        // ------- ads

        // ------- Prolong effect

        ads.AdsWatched.Where(w => w.placement == AdPlacement.cat)
            .Where(_ => CatEventOn.Value)
            .Subscribe(_ => {

                // An extension never pushes past the maximum: with a 10 h maximum, 9.5 h left and
                // a 1 h extension, the timer becomes 10 h. The ad still counts in LifetimeCats
                // when the timer is already full.
                if (playerData.CatTimer.Value < gameSettings.CatMaxDuration) {
                    playerData.CatTimer.Value = Mathf.Min(
                        playerData.CatTimer.Value + gameSettings.CatExtendTime,
                        gameSettings.CatMaxDuration
                    );
                }

                playerData.LifetimeCats.Value++;
            })
            .AddTo(root);

        ads.AdsWatched.Where(w => w.placement == AdPlacement.cat)
            .Where(_ => !CatEventOn.Value)
            .Subscribe(_ => {
                playerData.CatTimer.Value = gameSettings.CatDuration;
                playerData.LifetimeCats.Value++;
            })
            .AddTo(root);

        var catAdHintGoals = goals.CurrentActiveGoals.ObserveAdd()
                .Where(addEvent => (!tut.PlayerGoalsTutorialComplete.Value 
                    && addEvent.Value.Data.Goal.Type == PlayerGoalType.uistate 
                    && ((UIStateGoal) addEvent.Value.Data.Goal).Menu == Menu.CatAdEntry)
                ).Select(addEvent => addEvent.Value)
                .Take(1);

        // Stays false until the first matching goal appears, then follows the inverse of that
        // goal's Completed values.
        var catAdHintOpen = catAdHintGoals.SelectMany(cpg => cpg.Completed).Select(compl => !compl).StartWith(false);

        CatAdAvailable = RXExt.And(ads.AdReady, AdCaps.placementEnabledByCapping(AdPlacement.cat))
            .Or(catAdHintOpen)
            .DistinctUntilChanged()
            .TakeUntilDestroy(root);
        
        // For backgrounding and quitting
        applicationStateService.StateTransition
            .Where(t => t.IsResuming())
            .Where(_ => playerData.LastSaved > 0)
            .Subscribe(_ => {
                AdvanceIdleTimer();
            })
            .AddTo(root);
    }

    public void Initialize() {
        if (playerData.LastSaved > 0) {
            AdvanceIdleTimer();
        }
    }

    /// <summary>
    /// Returns multiplier-weighted seconds for each profit level within [currentTimer, currentTimer
    /// + away]; level l covers timer values from (l-1)*4 h to l*4 h, as in CatTimerToProfitLevel. A
    /// 3 h timer and 2 h away overlap level 1 for 1 h and level 2 for 1 h, which gives 3600*1.5 and
    /// 3600*2.
    /// </summary>
    public float[] GetCatProfitContributionsPerLevel(float currentTimer, float secondsAwayWithCat) {
        float timerMin = currentTimer;
        float timerMax = currentTimer + secondsAwayWithCat;
        const int secsPerLevel = HOURS_PER_PROFIT_LEVEL * 3600;
        return Levels.Select((l) => {
            // Level 0 spans −4 h to 0, so for a non-negative timer it adds nothing. Time above 20
            // h lies past level 5 and is not counted. The array is indexed by level.
            int minLevelSec = (l - 1) * secsPerLevel;
            float min = Math.Max(timerMin, minLevelSec);
            float max = Math.Min(timerMax, minLevelSec + secsPerLevel);
            float multiplier = CatProfitLevelToMultiplier(l);
            float totalSeconds = Math.Max(0f, max - min);
            return multiplier * totalSeconds;
        }).ToArray();
    }

    private void AdvanceIdleTimer() {
        // With 2 h on the timer and 3 h away, the timer drops to 0 and 7200 seconds are reported.
        // SetValueAndForceNotify notifies even when the value repeats.
        float elapsedSeconds = (float) TimeSpan.FromTicks(timeService.NowTicks() - playerData.LastSaved).TotalSeconds;
        {
            var last = playerData.CatTimer.Value;
            playerData.CatTimer.Value = Mathf.Max(0, playerData.CatTimer.Value - elapsedSeconds);
            LastSecsAwayWithCat.SetValueAndForceNotify(Mathf.Min(last, elapsedSeconds));
        }
    }

    /// Seconds at which the next profit level will be passed.
    private float NextProfitLevelSeconds(float catTimerSeconds) {
        return (CatTimerToProfitLevel(catTimerSeconds) + 1) * HOURS_PER_PROFIT_LEVEL * 3600;
    }

    /// <summary>
    /// The level is 0 only at exactly 0 s. Otherwise each started 4 h block adds one level, so
    /// 14400 s gives level 1 and 14401 s gives level 2. Min caps the result at Levels.Count.
    /// </summary>
    private int CatTimerToProfitLevel(float seconds) {
        int hours = (int) ((seconds - 1) / 3600);
        return seconds == 0 ? 0 : Math.Min(1 + hours / HOURS_PER_PROFIT_LEVEL, Levels.Count);
    }

    private float CatProfitLevelToMultiplier(int profitLevel) {
        switch (profitLevel) {
            case 0: return 1.0f;
            case 1: return 1.5f;
            case 2: return 2f;
            case 3: return 2.5f;
            case 4: return 3f;
            case 5: return 4f;
            default:
                return 1f;
        }
    }

}
