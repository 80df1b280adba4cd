/*
 * Drives the boss-fight UI. In Start, names, like counts, sliders, particle rate, viewer count and
 * result comments are bound to player, boss and level streams, and every subscription is tied to
 * this object's lifetime. When the boss init state arrives, the menu moves from BossInit to
 * BossActive four seconds later. A pass or fail result opens the matching menu, plays a gendered
 * voice line and picks a localized comment. Closing ends in ExitBossUIState, and going back also
 * moves the level runner to the previous level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;
using Big;

/// <summary>
/// Handles boss level UI states.
/// </summary>
public class BossLevelManager : MonoBehaviour {

	/*** Dependencies ***/
	[Inject] private LevelRunner levelRunner;
	[Inject] private BossRunner bossRunner;
	[Inject] private PlayerData player;
	[Inject] private UIState uiState;
	[Inject] private GameInstantiator instantiator;
	[Inject] private ApplicationStateService applicationStateService;
	[Inject] private GameSettings settings;
	[Inject] private GameService game;
	[Inject] private LocalizationService locService;

	/*** UI references ***/
	// Slider
	[SerializeField] private Slider PlayerSlider;
	[SerializeField] private Slider OpponentSlider;

	// ParticleSystems
	[SerializeField] private ParticleSystem BossStream;

	// texts
	[SerializeField] private Text IntroPlayerNameText;
	[SerializeField] private Text IntroOpponentNameText;
	[SerializeField] private Text IntroActivityNameText;
	[SerializeField] private Transform IntroActivityIconNode;
	[SerializeField] private Text PlayerLikeAmountText;
	[SerializeField] private Text OpponentLikeAmountText;
	[SerializeField] private Text PlayerNameText;
	[SerializeField] private Text OpponentNameText;
	[SerializeField] private Text DBGBossDifficultyText;
	[SerializeField] private Text ViewerText;

	// animators
	[SerializeField] private Animator SceneContentAnimator;
	[SerializeField] private Animator BossCompleteAnimator;
	[SerializeField] private Animator BossFailedAnimator;
	[SerializeField] private Animator VignetteAnimator;

	[SerializeField] private Text CompleteCommentText;
	[SerializeField] private Text FailCommentText;
	[SerializeField] private Text FailAdviceText;

	// rx 
	private IObservable<string> OpponentName;
	// game objects
	private GameObject ActivityIcon;

	// local state
	private bool m_closingBossComplete;

	void Start(){

		// The difficulty text is shown only in debug builds, and its stream is only built then.
		DBGBossDifficultyText.gameObject.SetActive (settings.DebugBuild);
		if (settings.DebugBuild) {
			bossRunner.NextBossLevelData.CombineLatest (game.TotalEarningsPerSecond, (bld, lps) =>
				bossRunner.getBossDifficulty (bld.LikesToCompleteStage, lps).ToString ())
				.Select (difficulty => "Boss: " + difficulty)
				.SubscribeToText (DBGBossDifficultyText)
				.AddTo (this);
		}

		player.Avatar.DisplayName.SubscribeToText (PlayerNameText).AddTo (this);
		player.Avatar.DisplayName.SubscribeToText (IntroPlayerNameText).AddTo (this);

		uiState.LevelState.Where (ls => ls == UILevelState.BOSS_LEVEL_INIT).Do (_ => {
			uiState.MenuOpen.Value = Menu.BossInit;
		}).SelectMany(_ => Observable.Timer(TimeSpan.FromSeconds (4))).Subscribe (_ => {
			uiState.MenuOpen.Value = Menu.BossActive;
		}).AddTo (this);


		// Levels without a boss entry are filtered out, so both name texts keep their last value
		// instead of failing on a missing key.
		OpponentName = bossRunner.BossLevelData.Where(ld => bossRunner.LevelBosses.ContainsKey(ld.Level)).Select (ld => bossRunner.LevelBosses[ld.Level].avatar.DisplayName.Value);
		OpponentName.SubscribeToText(OpponentNameText).AddTo (this);
		OpponentName.SubscribeToText(IntroOpponentNameText).AddTo (this);

		levelRunner.CurrentData.Select (ld => levelRunner.getActivity (ld.Level)).SubscribeToText(IntroActivityNameText).AddTo (this);
		levelRunner.CurrentData.Select (ld => levelRunner.getActivity (ld.Level)).Subscribe (a => SetupActivityIcon(a)).AddTo (this);

		bossRunner.BossLikesCollected.Select (l => BigString.ToString (l.Floor (2), 2)).SubscribeToText (PlayerLikeAmountText).AddTo (this);
		// Worked example: with a duration of 60 and a timer of 15, the value is (60-15)/60 = 0.75,
		// and the opponent text shows 0.75 times the current level's LikesToCompleteStage.
		bossRunner.BossTimer.Select (t => (settings.BossLevelDurationSeconds-t)/settings.BossLevelDurationSeconds).Subscribe (val => {
			OpponentSlider.value = val;
			OpponentLikeAmountText.text = BigString.ToString((levelRunner.CurrentData.Value.LikesToCompleteStage * val).Floor(2), 2);
		}).AddTo(this);

		// Player progress is likes collected over the stage target, so 50 of 200 gives a slider
		// value of 0.25.
		bossRunner.BossLikesCollected.CombineLatest (levelRunner.CurrentData, (bc, cd) => bc / cd.LikesToCompleteStage).Subscribe (progress => {
			PlayerSlider.value = progress.ToFloat();
		}).AddTo (this);

		bossRunner.BossLevelData.Select (bld => bld.LikesToCompleteStage / settings.BossLevelDurationSeconds) 
			.Select (opponentLPS => BigDouble.Min (1, GameSettings.LIKESTREAM_PARTICLE_EMISSION_COEFFICIENT * opponentLPS).ToFloat())
			.Subscribe (emissionFactor => {
				var emission = BossStream.emission;
				emission.rateOverTime = 1.0f + emissionFactor * 12.0f;
		}).AddTo (this);

		// Resetting the flag lets this pass close once, either through a manual skip or when the
		// five-second timer calls SkipBossCompleteSequence.
		bossRunner.PassedBoss.Where(p => p).Do(p => {
			uiState.MenuOpen.Value = Menu.BossComplete;
			m_closingBossComplete = false;
		}).SelectMany (_ => Observable.Timer (TimeSpan.FromSeconds (5))).Subscribe (_ => {
			SkipBossCompleteSequence ();
		}).AddTo (this);

		// Any gender other than the default selects "Male" and the default selects "Female",
		// giving event names such as "MaleLaugh" or "FemaleOkay".
		var genderPrefix = ((Avatar.PlayerGender)player.Avatar.gender != default(Avatar.PlayerGender)) ? "Male" : "Female";

		bossRunner.PassedBoss.Where (p => p).Subscribe (_ => {
			AudioController.Instance.QueueEvent(new AudioEvent(genderPrefix + "Laugh", AUDIOEVENTACTION.Play));
		}).AddTo (this);
		bossRunner.PassedBoss.Where (p => !p).Subscribe (_ => {
			AudioController.Instance.QueueEvent(new AudioEvent(genderPrefix + "Okay", AUDIOEVENTACTION.Play));
		}).AddTo (this);
		// LeftBossFight is read at emission time, so a fight left through focus loss does not open
		// the fail menu.
		bossRunner.PassedBoss.Where(p => !p && !levelRunner.LeftBossFight.Value).Subscribe(_ => {
			uiState.MenuOpen.Value = Menu.BossLevelFail;
		}).AddTo (this);

		game.Viewers.Select(viewers => BigString.ToString(viewers.Floor(2), 2)).DistinctUntilChanged().SubscribeToText(ViewerText).AddTo (this);

		// Take(1) binds the pause exit once, at the first tutorial step of 11 or more.
		player.TutorialStep.Where(ts => ts >= 11).Take(1).Subscribe (_ => {
			bindExitingBossLevelFromFocusLost();
		}).AddTo (this);

		// The integer Random.Range excludes its upper bound, so keys run from comment1 to
		// comment5.
		bossRunner.PassedBoss.Where(p => p).Select(_ => locService.Text("Bossfight.Win.comment" + UnityEngine.Random.Range(1, 6))).SubscribeToText(CompleteCommentText).AddTo(this);

		bossRunner.PassedBoss.Where(p => !p).Select(_ => locService.Text("Bossfight.Advice.comment" + UnityEngine.Random.Range(1, 6))).SubscribeToText(FailAdviceText).AddTo(this);

		bossRunner.PassedBoss.Where(p => !p).Select(_ => locService.Text("Bossfight.Lose.comment1")).SubscribeToText(FailCommentText).AddTo(this);


	}

	private void bindExitingBossLevelFromFocusLost() {
		// Both filters must hold: the boss fight menu is active and the application is moving to
		// PAUSED.
		applicationStateService.StateTransition
			.Where (t => uiState.MenuOpen.Value == Menu.BossActive)
			.Where(t => t.newState == ApplicationStateTransition.State.PAUSED)
			.Subscribe (_ => {
				ExitBossLevelFocusLost();
			}).AddTo (this);
	}
	private void ExitBossLevelFocusLost() {
		// The flag is set before going back so that a later failed result skips the fail menu.
		levelRunner.LeftBossFight.Value = true;
		GoBackFromBossLevel ();
	}

	public void ExitBossLevel() {
		// A timer of zero makes the opponent slider formula give a full bar, value 1.
		bossRunner.BossTimer.Value = 0;
	}
	public void SkipBossCompleteSequence() {
		// The guard stops a double run when the skip button and the automatic timer both fire, and
		// the UI closes 0.5 seconds after the exit animations are triggered.
		if (!m_closingBossComplete) {
			m_closingBossComplete = true;
			BossCompleteAnimator.SetTrigger ("BossCompleteExit");
			VignetteAnimator.SetTrigger("BGVignetteExit");
			Observable.Timer (TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {
				ExitBossUIState();
			}).AddTo (this);
		}
	}
	public void CloseBossFailDialog() {
		BossFailedAnimator.SetTrigger ("BossFailedExit");
		VignetteAnimator.SetTrigger("BGVignetteExit");
		Observable.Timer (TimeSpan.FromSeconds (0.5f)).Subscribe (_ => {
			// The level runner goes back only if the current level is still a boss level when the
			// timer fires.
			if(levelRunner.CurrentData.Value.Type == LevelType.boss) {
				GoBackFromBossLevel();
			}
		}).AddTo (this);
	}

	private void GoBackFromBossLevel() {
		AudioController.Instance.QueueEvent(new AudioEvent("BossfightLose", AUDIOEVENTACTION.Play));
		
		// The UI is reset before the level runner moves back and the stage is reactivated.
		ExitBossUIState ();
		levelRunner.goBackToEndOfPreviousLevelFromBoss ();
		levelRunner.StageActivated.Value = true;
	}

	private void ExitBossUIState() {
		SceneContentAnimator.SetTrigger ("SceneIdle");
		uiState.MenuOpen.Value = Menu.None;
	}

	private void SetupActivityIcon(string acti) {
		// The previous icon is destroyed first, so only one icon exists under the intro node; the
		// new one is loaded from the theme and activity path.
		if (ActivityIcon != null) {
			Destroy (ActivityIcon);
		}
		ActivityIcon = instantiator.Instantiate("Activities/" + player.StreamingTheme.Value + "/" + acti);
		ActivityIcon.transform.SetParent (IntroActivityIconNode, false);
	}
}
