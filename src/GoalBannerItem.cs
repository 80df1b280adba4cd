/*
 * Drives a goal banner from the current banner goal stream. It shows or hides the banner, sets its
 * localized text and rebuilds the avatar when the goal's avatar changes. The static tutorial
 * variant shows the superstar avatar once, during early tutorial steps. All of this is wired up in
 * Init, which Zenject calls after injection.
 */
using System.Linq;
using UnityEngine.UI;
using Zenject;
using System;
using UnityEngine;
using UniRx;
using Big;

//This component is controlling the goal banner and description; and optionally the static tutorial goal banner only.
public class GoalBannerItem : MonoBehaviour
{
  [Inject] SocialPlatformService socialPlatformService;
  [Inject] FollowersLeaderboardService leaderboardService;
  [Inject] PlayerGoals goals;
  [Inject] PlayerData player;
  [Inject] LocalizationService loc;

  [SerializeField] bool staticTutorialBanner;

  [SerializeField] GameObject FemaleItemAvatarPrefab;
  [SerializeField] GameObject MaleItemAvatarPrefab;
  [SerializeField] Transform AvatarNode;
  [SerializeField] Text AvatarName;
  [SerializeField] GameObject LoadingOverlay;
  [SerializeField] Text BannerText;
  [SerializeField] MegaRewardStepIcon[] MegaRewardSteps;

  /// <summary>
  /// Pre-incremented for each avatar built, so avatars get sorting values 1, 2, 3 and so on.
  /// </summary>
  int sortingOrder;
  GameObject m_avatarObject = null;
  Avatar m_currentAvatar = null;

  /// <summary>
  /// Zenject calls this after the fields are injected, so goals and player are ready to use here.
  /// </summary>
  [Inject]
  void Init() {
    if (!staticTutorialBanner)
    {
      // A null banner hides the object. A non-null banner shows it only once at least 3 goals are
      // completed; otherwise the true value is dropped and the active state stays as it was.
      goals.CurrentBannerGoalItem
      .Select(banner => banner != null)
      .Where(show => !show || player.PlayerGoalsCompleted.Value >= 3)
      .SubscribeToActive(this.gameObject)
      .AddTo(this);
      // Text is set only for non-null banners, so a hidden banner keeps its last text.
      goals.CurrentBannerGoalItem.Where(itm => itm != null).Select(itm => giveDescLocText(itm)).SubscribeToText(BannerText).AddTo(this);
      bindAvatarCreation();
      // Each step icon lights once the mega reward step reaches its index.
      for (int step = 0; step < MegaRewardSteps.Length; step++)
      {
        MegaRewardSteps[step].Init(step, player);
      }
    }
    else if (player.TutorialStep.Value < 22)
    {
      setupAvatarController(socialPlatformService.GetSuperstarAvatar());
    }
  }

  void bindAvatarCreation() {
    // Take(1) uses only the first avatar value of each banner. The reference check skips
    // rebuilding when the next banner carries the same avatar.
    goals.CurrentBannerGoalItem
      .Where(banner => banner != null)
      .SelectMany(banner => banner.Avatar.Take(1))
      .Where(av => av != m_currentAvatar)
      .Subscribe(av => setupAvatarController(av))
      .AddTo(this);
  }

  void setupAvatarController(Avatar avatar)
  {
    m_currentAvatar = avatar;
    // m_currentAvatar is set before the old avatar is destroyed, so the check in
    // bindAvatarCreation compares against the new avatar.
    DestroyAvatarElements();

    int localSorting = ++sortingOrder;
    var avatarPrefab = avatar.gender == Avatar.Gender.FEMALE ? FemaleItemAvatarPrefab : MaleItemAvatarPrefab;

    var avatarController = leaderboardService.CreateAvatar(avatarPrefab, avatar, localSorting);
    m_avatarObject = avatarController.gameObject;
    avatarController.MaxRenderY = float.MaxValue;
    // Passing false keeps the avatar's local transform values instead of its world position.
    avatarController.gameObject.transform.SetParent(AvatarNode, false);

    AvatarName.text = avatar.DisplayName.Value;
    AvatarName.gameObject.SetActive(true);
    LoadingOverlay.SetActive(false);
  }

  void DestroyAvatarElements()
  {
    if (m_avatarObject != null)
    {
        m_avatarObject.DestroyAndNotify();
    }
  }

  /// <summary>
  /// Invest goals pass the localized agent name and the target amount; every other goal type passes
  /// only the target. On a SystemException the error is logged and an empty string is returned, so
  /// the banner text goes blank.
  /// </summary>
  string giveDescLocText(PlayerGoalItem item)
  {
    try
    {
      switch (item.Data.Goal.Type)
      {
        case PlayerGoalType.invest:
          return loc.Text(item.Data.DescLocKey, loc.Text("Agents." + item.State.AgentName),BigString.ToString(item.State.TargetAmount));
        default: return loc.Text(item.Data.DescLocKey, BigString.ToString(item.State.TargetAmount));
      }
    } catch (SystemException e) {
      Debuggable.debug(this, "Localization error with player goal "+item.Data.id+" - "+e.Message);
    }
    return string.Empty;
  }
}
