/*
 * Shows a Spine avatar on the leaderboard. Start caches components, gathers the skeleton's
 * Leaderboard_ clips other than Leaderboard_Idle, and binds the object's active state to the open
 * menus. It also hides the avatar every frame once it rises to MaxRenderY.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

public class LeaderboardAvatarController : AbstractAvatarController
{
	public float MaxRenderY;

	public SpriteRenderer ClearMaskObject;

	private List<string> leaderboardClips;

	[Inject]
	private UIState uiState;

	private RectTransform rectTransform;

	private MeshRenderer renderer;

	private bool autoStartLeaderboardAnimations;

	public void Start()
	{
		rectTransform = GetComponent<RectTransform>();
		renderer = GetComponent<MeshRenderer>();
		leaderboardClips = skeletonAnimation.Skeleton.Data.Animations.Where((Spine.Animation a) => a.Name.StartsWith("Leaderboard_") && a.Name != "Leaderboard_Idle").Select((Spine.Animation a) => a.name).ToList();
		// Only Fametube parent-menu values pass the filter. The combined flag is true while the
		// menu is None or one of the listed popups.
		uiState.ParentMenuOpen.Where((Menu pm) => pm == Menu.Fametube).CombineLatest(uiState.MenuOpen, (Menu pm, Menu m) => m == Menu.None || m == Menu.TutorialFirstPrestigePopup || m == Menu.PrestigeGoLive || m == Menu.TutorialGoLive || m == Menu.AndroidQuitPopup)
			.SubscribeToActive(base.gameObject)
			.AddTo(this);
		Observable.EveryUpdate().Subscribe(delegate
		{
			SetRenderingStatusFromYPosition();
		}).AddTo(this);
		// The flag is read only here, so SetupLeaderboardAnimations must run before Start.
		if (autoStartLeaderboardAnimations)
		{
			animationController.CompletedClips.Subscribe(delegate
			{
				TriggerNextAnimation();
			}).AddTo(this);
			TriggerNextAnimation();
		}
	}

	public void SetupLeaderboardAnimations()
	{
		autoStartLeaderboardAnimations = true;
	}

	public void SetAvatar(Avatar avatar)
	{
		avatarAssetManager.SetupStencilMaterialOverrides(skeletonRenderer);
		BindToAvatar(avatar, false, true);
	}

	private void TriggerNextAnimation()
	{
		// Needs at least one clip: with none, Range(0, 0) returns 0 and ElementAt throws.
		string animName = leaderboardClips.ElementAt(UnityEngine.Random.Range(0, leaderboardClips.Count));
		// A random start time offsets each clip, for example 0.35.
		float trackTime = UnityEngine.Random.Range(0f, 0.7f);
		animationController.PlayClip(animName, int.MaxValue, trackTime, true);
	}

	private void SetRenderingStatusFromYPosition()
	{
		float y = base.transform.position.y;
		// The comparison is strict, so with MaxRenderY 5 an avatar at y 5 is hidden.
		renderer.enabled = y < MaxRenderY;
		skeletonRenderer.enabled = y < MaxRenderY;
	}
}
