/*
 * Drives the boss avatar's Spine animations during a boss fight by reacting to injected
 * observables. Start subscribes to completed clips to cue a random activity clip, turns the boss
 * timer into an animation level, and switches to a win or lose clip when the UI level state
 * becomes failed or completed. StartBossFight plays the entry clip and, two seconds later, a
 * versus clip; that clip's name doesn't start with "Boss_", so its completion hands control to
 * CueNextAnimation. Every subscription is disposed with the component through AddTo.
 */
using System;
using Spine;
using UnityEngine;
using UniRx;
using Zenject;

[RequireComponent(typeof(Spine.Unity.SkeletonRenderer))]
public class BossAvatarController : AbstractAvatarController {

  [Inject]
  private GameSettings settings;

  [Inject]
  private GameService game;

  [Inject]
  private LevelRunner levelRunner;

  [Inject]
  private BossRunner bossRunner;

  [Inject]
  private UIState uiState;

  /// <summary>
  /// Overwritten from the boss timer, capped at 3; stays 1 until the first tick.
  /// </summary>
  private int animationLevel = 1;

  private string currentActivityClip = String.Empty;

  void Start () {
    // Clips named "Boss_" (entry, win, lose) cue nothing, and no clip is cued once the fight is
    // won or lost, so the end-of-fight clip isn't replaced.
    animationController.CompletedClips
      .Where (te => !te.Animation.Name.StartsWith ("Boss_") && uiState.LevelState.Value != UILevelState.BOSS_LEVEL_COMPLETED && uiState.LevelState.Value != UILevelState.BOSS_LEVEL_FAILED)
      .Subscribe (CueNextAnimation)
      .AddTo (this);

    // Maps time left to levels 1..3. With a 30 s fight: t=30 gives 1, t=15 gives 2, t=0 gives 4
    // clamped to 3.
    bossRunner.BossTimer
      .Select (t => Math.Min (3, (int)(1f + 3 * (settings.BossLevelDurationSeconds - t) / settings.BossLevelDurationSeconds)))
      .Subscribe (level => animationLevel = level)
      .AddTo (this);
    
    // A failed boss level means the player lost, so the boss plays its win clip; a completed level
    // plays its lose clip.
    uiState.LevelState
      .Where (l => l == UILevelState.BOSS_LEVEL_FAILED)
      .Subscribe (_ => AnimateBossWin ())
      .AddTo (this);
    uiState.LevelState
      .Where (l => l == UILevelState.BOSS_LEVEL_COMPLETED)
      .Subscribe (_ => AnimateBossLoss ())
      .AddTo (this);
  }

  public void SetAvatar(Avatar avatar) {
    BindToAvatar (avatar, false, false);
  }

  public void StartBossFight () {
    animationController.PlayClip ("Boss_Entry", 1, 0, true);
    // Fires once after two seconds and swaps in the versus clip with a zero mix, so there is no
    // crossfade from the entry pose.
    Observable.Timer (TimeSpan.FromSeconds (2))
      .Subscribe (_ => {
        var entry = animationController.PlayClip ("VS_2", 1, 0, true);
        entry.MixDuration = 0f;
      })
      .AddTo (this);
  }

  public void AnimateBossWin () {
    animationController.PlayClip ("Boss_Win", 1, 0, true);
  }

  public void AnimateBossLoss () {
    animationController.PlayClip ("Boss_Lose", 1, 0, true);
  }

  private void CueNextAnimation (TrackEntry previous) {
    var next = GetRandomActivityClip ();
    // A repeat pick is skipped rather than restarting the same clip.
    if (previous.Animation.Name == next)
      return;
    var entry = animationController.PlayClip (next, Int32.MaxValue, 0, true);
    // Leaving a versus clip resets the bones to the setup pose and turns mixing off, so the
    // activity clip doesn't blend from the versus pose.
    if (previous.Animation.Name.StartsWith ("VS")) {
      skeletonRenderer.Skeleton.SetBonesToSetupPose ();
      entry.mixDuration = 0f;
    }
  }
}
