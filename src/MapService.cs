/*
 * Runs the ride cooldown and the map location choice. player.RideTimer counts down once per second
 * while the app is active and a cooldown is running, and a map ad or time away with the cat can
 * shorten it. The class also exposes the formatted timer text and the next superstar location,
 * preferring the story's location over the next tier unlock. SetNewLocation applies
 * SelectedLocation and restarts the timer only when the location changes.
 */
using System;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UniRx;
using System.Collections.Generic;
using Zenject;

public class MapService
{
    [Inject]
    private PlayerData player;
    [Inject]
    private UIState uiState;
    [Inject]
    private ApplicationStateService applicationStateService;
    [Inject(Id = "Root")]
    private GameObject root;
    [Inject]
    private GameSettings settings;
    [Inject]
    private AdService ads;
    [Inject]
    private CatAdRunner catRunner;
    [Inject]
    private TimeService timeService;
    [Inject]
    private FollowersLeaderboardService leaderboardService;
    [Inject]
    private StoryService storyService;

	public List<LocationUnlock> LocationUnlocks;
    public ReactiveProperty<bool> RideCooldownOn;
    public ReactiveProperty<string> SelectedLocation = new ReactiveProperty<string>();

    public IObservable<string> TimerText;
    public IObservable<string> NextSuperStarLocation;

	[Inject]
	private void Init(){
		LocationUnlocks = LocationUnlockParser.parse();
		RideCooldownOn = player.RideTimer.Select(t => t > 0).DistinctUntilChanged().ToReactiveProperty();

		// Emits true at startup and one second after each resume, combined with whether a cooldown
		// is running.
		var cooldownIsOn = applicationStateService.StateTransition.Select(t => t.IsResuming()).Where(t => t).Delay(TimeSpan.FromSeconds(1)).StartWith(true)
			.CombineLatest(RideCooldownOn, (a, b) => a && b); 
		// Ends the current ticker when the app pauses or when the timer reaches zero.
		var runnerStops = Observable.Merge(
			applicationStateService.StateTransition.Select(t => t.newState == ApplicationStateTransition.State.PAUSED).Where(t => t),
			RideCooldownOn.Where(isOn => !isOn)
		);

		// Each emission of cooldownIsOn starts a fresh one-second ticker through Switch, which
		// drops the previous ticker. Each tick writes the timer minus one, floored at zero, so a
		// timer of 3 becomes 2, then 1, then 0.
		var nextDecrementAtInterval = cooldownIsOn.Select(_ => Observable.Interval(TimeSpan.FromSeconds(1))
		                                                  .Select(i => Mathf.Max(0, player.RideTimer.Value - 1))
		                                                  .TakeUntil(runnerStops)
		)
		                 .Switch();
		nextDecrementAtInterval.Subscribe(t => player.RideTimer.Value = t)
		                       .AddTo(root);

		TimerText = player.RideTimer.Select(HudManager.formatSeconds).DistinctUntilChanged();

		// Watching a map ad during a cooldown ends the wait and counts as a lifetime ride.
		ads.AdsWatched
		   .Where(w => w.placement == AdPlacement.map)
		   .Where(_ => RideCooldownOn.Value)
		   .Subscribe(_ => {
				player.RideTimer.Value = 0;
				player.LifetimeRides.Value++;
			})
		   .AddTo(root);

		catRunner.LastSecsAwayWithCat
		         .Where (_ => RideCooldownOn.Value)
		         .Subscribe (_ => AdvanceRideTimer())
		         .AddTo (root);

		// Picks the lowest-tier unlock that is strictly above the current leaderboard tier and has
		// a location, or EMPTY_LOCATION if there is none.
		var nextUnlockableLocation = leaderboardService.CurrentLeaderboardTier.Select(
			lt => LocationUnlocks.OrderBy(lu => lu.TierReq).Where(olu => olu.TierReq > lt.Id && !string.IsNullOrEmpty(olu.Location)).FirstOr(() => LocationUnlock.EMPTY_LOCATION))
			                                        .DistinctUntilChanged();
		
		
		// The story's location wins unless it is an empty string.
		NextSuperStarLocation = nextUnlockableLocation.CombineLatest(storyService.NextSuperStarStoryLocation, (nlu, nssl) => nssl == string.Empty ? nlu.Location : nssl).DistinctUntilChanged();
    }

    private void AdvanceRideTimer(){
        // Elapsed time is measured since player.LastSaved. For example, a timer of 300 with 120
        // seconds away leaves 180, and the result never goes below zero.
        var secondsSinceLastSeen = (float) TimeSpan.FromTicks(timeService.NowTicks() - player.LastSaved).TotalSeconds;
        player.RideTimer.Value = Mathf.Max(0, player.RideTimer.Value - secondsSinceLastSeen);
    }

    public void SetNewLocation()
    {
        uiState.CloseParentMenu ("SetNewLocation");

        // Reselecting the current location keeps the cooldown. The forced notify below still
        // reaches subscribers, such as MusicService replaying the theme.
        if (player.Location.Value != SelectedLocation.Value) {
			player.RideTimer.Value = settings.RideDuration;
		}

		player.Location.SetValueAndForceNotify(SelectedLocation.Value);
    }
}
