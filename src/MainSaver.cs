/*
 * Decides when the player's data is saved through PlayFabSaveLoad. Initialize merges the app
 * start, pause, resume, periodic and prestige triggers, each tagged with a reason string. It
 * throttles these triggers, then adds IAP rewards unthrottled and saves on every reason that gets
 * through. A failed save operation flags a network error and restarts the game. The subscriptions
 * are bound to the Main scene's Root object.
 */
using System;
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.SceneManagement;

public class MainSaver : IInitializable {

    [Inject]
    PlayFabSaveLoad saveLoad;
    [Inject]
    PlayerData player;
    [Inject]
    GameSettings settings;
    [Inject]
    RewardService rewards;
    [Inject]
    ApplicationStateService applicationStateService;
    [Inject]
    TimeService timeService;
    [Inject(Id="Root")]
    GameObject root;

    public const string SAVE_REASON_PRESTIGE = "prestige";
    public const string SAVE_REASON_IAP = "iap";

    public void Initialize() {
        // Saves only once, one second after the first move into a playing state.
        var appStart = applicationStateService
            .StateTransition
            .Where(t => t.IsPlaying())
            .Delay(TimeSpan.FromSeconds(1))
            .Select(_ => "app_start")
            .Take(1);

        var appPaused = applicationStateService
            .StateTransition
            .Where(t => t.IsPausing())
            .Select(t => "app_pause");

        // The resume save waits two seconds after the app resumes.
        var appResumed = applicationStateService
            .StateTransition
            .Where(t => t.IsResuming())
            .Delay(TimeSpan.FromSeconds(2))
            .Select(t => "app_resume");
            

        // Skip(1) drops the count present at startup, so only later prestiges trigger a save.
        var prestigeCompleted = player.PrestigesDone
            .Skip(1)
            .Select(_ => SAVE_REASON_PRESTIGE);

        	// Fires every 60 seconds, but only while CanSave holds.
        	var periodic = Observable.Interval(TimeSpan.FromSeconds(60))
                .Where(_ => CanSave())
        		.Select(_ => "periodic_save");

        var iapCompleted =
            rewards.RewardGiven
            .Where(rg => rg.Source == IncomeType.Iap)
            .Select(_ => SAVE_REASON_IAP);

        // ThrottleFirst passes the first reason and drops the others within SaveThrottleSeconds.
        // IAP saves are merged after the throttle, so it never drops them.
        Observable.Merge(new IObservable<string>[] {
                appStart,
                appPaused,
                appResumed,
                periodic,
                prestigeCompleted
            })
            .ThrottleFirst(TimeSpan.FromSeconds(settings.SaveThrottleSeconds))
            .Merge(iapCompleted)
            .Subscribe(reason => {
                    Save(player, reason);
                })
            .AddTo(root);

        saveLoad.LastOperationSuccessful.Where(s => !s).Subscribe(_ => {
            	InitializationManager.EncounteredNetworkError = true;
                Restart();
        }).AddTo(root);
    }

    /// <summary>
    /// Destroys the project context, then checks again after five frames. It reloads the Initialize
    /// scene only if the destroyed context now compares equal to null.
    /// </summary>
    public static void Restart() {
    	var projectContext = UnityEngine.Object.FindObjectOfType(typeof(ProjectContext)) as ProjectContext;
        projectContext.gameObject.DestroyAndNotify();

		Observable.TimerFrame(5).Subscribe((__) => {
            if (projectContext == null) {
                SceneManager.LoadScene("Initialize");
            }
		});
	}

    public void Save(PlayerData player, string reason) {
        saveLoad.Save(player, reason);
    }

    /// <summary>
    /// Returns false before any transition has been seen, or when the latest transition isn't into
    /// PLAYING.
    /// </summary>
    bool CanSave() {
        return 
          applicationStateService.StateTransition.HasValue &&
          applicationStateService.StateTransition.Value.newState == ApplicationStateTransition.State.PLAYING &&
          timeService.NowTicks() - applicationStateService.StateTransition.Value.timestampTicks > 100000000; // time since last game start must be longer than 10 seconds
    }

	/// <summary>
	/// Saves under its own reason, outside the throttle, before quitting.
	/// </summary>
	public void QuitApplicationFromAndroidQuitMenu() {
		saveLoad.Save(player, "app_quit");
		Application.Quit();
	}
}
