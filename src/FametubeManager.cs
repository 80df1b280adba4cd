/*
 * Drives the fame and prestige screen. Start subscribes injected player, game, leaderboard,
 * Facebook, time and UI-state streams to serialized widgets, and AddTo(this) disposes every
 * subscription with this component. The subscriptions cover: follower progress toward the next
 * leaderboard tier, the star-challenge rows rebuilt on each prestige, and the profile picture
 * switching between the Facebook photo and a generated avatar. They also cover prestige
 * availability, the indicator and the prestige entry coroutine, and a rename cooldown that unlocks
 * the account-name field. The public handlers filter display names and send them to PlayFab, and
 * they restore the stored name when a request fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Big;
using Facebook.Unity;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;

public class FametubeManager : MonoBehaviour
{
    #region Injection

    //Game classes
    [Inject] private FacebookService facebook;
    [Inject] private PlayerData player;
    [Inject] private GameSettings settings;
    [Inject] private FollowersLeaderboardService leaderboardService;
    [Inject] private UIState uiState;
    [Inject] private GameInstantiator instantiator;
    [Inject] private PlayFabClient playfab;
    [Inject] private FametubeService fametubeService;
    [Inject] private GameService game;
    [Inject] private TimeService timeService;
    [Inject] private LocalizationService loc;
    [Inject] private ApplicationStateService applicationStateService;
    [Inject] private BossRunner bossRunner;

    #endregion

    #region LinkedObjects

    [SerializeField] private AvatarManager avatarMgr;
    [SerializeField] private RenderToTexture renderToTexture;

    #endregion

    #region Sections

    [SerializeField] private InputField NameInputField;
    [SerializeField] private GameObject CheckingNicknameOverlay;
    [SerializeField] private Button CreateAccountButton;
    [SerializeField] private InputField FameTubeAccountName;

    [SerializeField] private Text FollowerAmountText;
    /// <summary>
    /// Built from Observable.Never, so it starts without a value and HasValue stays false until
    /// CreateProfileAvatar runs. SetProfileImage and SetProfileAvatar check HasValue before
    /// touching the controller.
    /// </summary>
    private readonly ReactiveProperty<LeaderboardAvatarController> ProfileAvatarController =
        Observable.Never<LeaderboardAvatarController>().ToReactiveProperty();
    [SerializeField] private GameObject ProfilePic;
    [SerializeField] private GameObject ProfileAvatar;
    [SerializeField] private GameObject ProfilePicBg;

    [SerializeField] private Text PrestigeLikeText;
    [SerializeField] private Button PrestigeButton;

    [SerializeField] private Transform FametierImageNode;
    /// <summary>
    /// Holds the tier badge currently shown, so SetupLeaderboardTierImage can destroy it before
    /// instantiating the next one.
    /// </summary>
    private GameObject m_leaderboardTierImage = null;

    [SerializeField] private GameObject CommentAvatarPrefab;
    [SerializeField] private Transform CommentRight;

    [SerializeField] private GameObject FemaleItemAvatarPrefab;
    [SerializeField] private GameObject MaleItemAvatarPrefab;

    [SerializeField] private GameObject ConnectToFacebookOverlay;

    [SerializeField] private GameObject CompleteMoreGoalsToUnlock;

    [SerializeField] private Slider FollowersProgressBar;
    [SerializeField] private Slider NewFollowersProgressBar;
    [SerializeField] private Text FollowersProgressBarText;
    [SerializeField] private Text NewFollowersProgressBarText;

    [SerializeField] private Text FollowerAmountPrestigeButtonText;
    [Header("Star Challenge Req variables")]
    [SerializeField] private GameObject StarChallengeStepPrefab;
    [SerializeField] private Transform StarChallengeStepNode;
    [SerializeField] private Text StarChallengesCompletedText;
    /// <summary>
    /// Tracks the spawned step rows, so instantiateStarChallengeSteps can destroy them before it
    /// rebuilds.
    /// </summary>
    private readonly List<GameObject> m_starChallengeStepObjects = new List<GameObject>();

    [Header("Prestige confirmation popup variables")]
    [SerializeField] private Text LikeAmountText;
    [SerializeField] private Text NewFollowersAmountText;
    [SerializeField] private Text LikeBoostText;
    [SerializeField] private GameObject Indicator;

    [Header("Follower popup variables")]
    [SerializeField] private Text Follower_AmountText;
    [SerializeField] private Text Follower_LikeBoostText;
    #endregion

    #region start
    
    void Start()
    {
        // bindProfileAvatar runs before bindProfilePic. A UniRx ReactiveProperty replays its
        // current value to new subscribers, so an avatar created during this call still reaches
        // the later subscriptions.
        bindProfileAvatar();
        bindProfilePic();
        bindAccountName();
        bindFollowersAndLikes();
        bindFameTier();
        bindPrestige();
        bindPrestigeConfirmation();
        bindFacebookOverlay();
        bindCompleteMoreGoals();
        bindRenameButtonCooldown();
        bindFollowersProgressbars();
        bindFollowerpopup();
        bindStarChallengeReq();
    }

    private void bindStarChallengeReq()
    {
        // Every emission of PrestigesDone tears down and recreates the full set of step rows.
        player.PrestigesDone
            .Subscribe(_ => {
                instantiateStarChallengeSteps();
            }).AddTo(this);

        // The label reads completed over maximum, e.g. 2 beaten of 3 gives "2/3".
        // ObserveCountChanged(true) emits the current count at once, so the label is filled at
        // start.
        player.PrestigeBosses.ObserveCountChanged(true).Select(pb => pb.ToString() + "/" + Avatar.MaxPrestigeBosses.ToString()).SubscribeToText(StarChallengesCompletedText).AddTo(this);
    }

    private void instantiateStarChallengeSteps()
    {
        for (int x = 0; x < m_starChallengeStepObjects.Count; x++)
        {
            m_starChallengeStepObjects[x].DestroyAndNotify();
        }
        m_starChallengeStepObjects.Clear();

        // Setup receives 1-based step numbers: with MaxPrestigeBosses at 3, the rows get 1, 2 and
        // 3.
        for (int i = 0; i < Avatar.MaxPrestigeBosses; i++)
        {
            GameObject instance = instantiator.Instantiate(StarChallengeStepPrefab);
            instance.transform.SetParent(StarChallengeStepNode, false);
            instance.GetComponent<StarChallengeStepManager>().Setup(player, bossRunner, avatarMgr, renderToTexture, i + 1);
            m_starChallengeStepObjects.Add(instance);
        }
    }

    private void bindFollowersProgressbars()
    {
        // Keeping the next tier as a reactive property lets the subscriptions below combine with
        // it to re-run on tier changes and read nextLT.Value. LeaderboardTier.EMPTY is the case
        // with no higher tier.
        var nextLT = leaderboardService.CurrentLeaderboardTier.Select(lt => lt.nextLeaderboardTier(leaderboardService.LeaderboardTiers)).ToReactiveProperty().AddTo(this);

        player.Followers.CombineLatest(nextLT, (f, lt) => f).Subscribe(f =>
        {
            if (nextLT.Value != LeaderboardTier.EMPTY)
            {
                // The ratio is clamped to 1. For example, 1500 followers against a limit of 1000
                // gives 1.5, which shows as a full bar while the text still reads "1500/1000".
                FollowersProgressBar.value = Mathf.Min(1, (float)f / (float)nextLT.Value.Limit);
                FollowersProgressBarText.text = f.ToString() + "/" + nextLT.Value.Limit.ToString();
            }
            else
            {
                FollowersProgressBar.value = 1;
                FollowersProgressBarText.text = f.ToString();
            }
        }).AddTo(this);

        // Previews followers after a prestige. Negative earned values are floored to 0 and then
        // added to current followers, e.g. 300 current plus 200 earned against a limit of 1000
        // fills 0.5.
        Observable.CombineLatest(game.EarnedFollowers.Select(e => Math.Max(0, e)), player.Followers, (earned, f) => earned + f).CombineLatest(nextLT, (ef, lt) => ef)
            .Subscribe(ef =>
            {
                if (nextLT.Value != LeaderboardTier.EMPTY)
                {
                    NewFollowersProgressBar.value = Mathf.Min(1, (float)ef / (float)nextLT.Value.Limit);
                }
                else
                {
                    NewFollowersProgressBar.value = 1;
                }
            }).AddTo(this);

        game.EarnedFollowers.Select(e => Math.Max(0, e))
            .Select(ef => "+" + ef.ToString())
            .SubscribeToText(NewFollowersProgressBarText)
            .AddTo(this);

        // The new-followers preview bar is only active once the boss count reaches
        // MaxPrestigeBosses.
        player.PrestigeBosses.ObserveCountChanged(true)
            .Select(c => c >= Avatar.MaxPrestigeBosses)
            .SubscribeToActive(NewFollowersProgressBar.gameObject).AddTo(this);
    }

    private void bindFollowerpopup()
    {
        player.Followers
            .SubscribeToText(Follower_AmountText)
            .AddTo(this);

        // The boost is the base percentage times the follower count, e.g. a base of 10 with 5
        // followers gives 50. BigString formats it with two decimals before the "+" and "%" are
        // added.
        player.Followers
            .Select(f => settings.PrestigeProfitMultiplierBasePercentage * f)
            .Select(percentage => "+" + BigString.ToString(percentage, 2) + "%")
            .SubscribeToText(Follower_LikeBoostText)
            .AddTo(this);
    }
    
    private void bindCompleteMoreGoals()
    {
        // The overlay shows only when player goals are still unclaimed and every prestige boss is
        // beaten; !(b < Max) is the same as b >= Max.
        Observable.CombineLatest(player.PlayerGoalsClaimed.Select(pgc => pgc < Avatar.PlayerGoalsCount)
            , player.PrestigeBosses.ObserveCountChanged(true),
            (a, b) => a && !(b < Avatar.MaxPrestigeBosses))
            .SubscribeToActive(CompleteMoreGoalsToUnlock)
            .AddTo(this);
    }

    private void bindFacebookOverlay()
    {
        facebook.IsLoggedToFacebook
            .Select(a => !a)
            .SubscribeToActive(ConnectToFacebookOverlay)
            .AddTo(this);
    }

    private void bindProfileAvatar()
    {
        // Take(1) creates the avatar once, the first time the tutorial step is above zero, so
        // later tutorial steps never spawn duplicates.
        player.TutorialStep
            .Where(ts => ts > 0).Take(1)
            .Subscribe(_ => { ProfileAvatarController.Value = CreateProfileAvatar();}).AddTo(this);
    }

    private void bindProfilePic()
    {
        // While not logged in to Facebook, the avatar controller is displayed as the profile
        // picture whenever it is set.
        ProfileAvatarController.Where(_ => !facebook.IsLoggedToFacebook.Value).Subscribe(profile =>
        {
            SetProfileAvatar(profile);
        }).AddTo(this);

        // The Facebook photo replaces the avatar only once the fetch flag is true and the player
        // is still logged in.
        facebook.PlayerDataFetched.Where(f => f && facebook.IsLoggedToFacebook.Value).Select(_ => facebook.ProfilePicTex.Value)
           .Subscribe(pic =>
           {
               SetProfileImage(pic);
           }).AddTo(this);

        // On logout, switches back to the avatar. Take(1) on the property emits the existing
        // avatar, or waits until one is created.
        facebook.IsLoggedToFacebook.Where(l => !l).SelectMany(_ =>
                ProfileAvatarController.Take(1))
            .Subscribe(p =>
            {
                SetProfileAvatar(p);
            }).AddTo(this);

        facebook.IsLoggedToFacebook.Select(isLogged => !isLogged)
            .SubscribeToActive(ProfilePicBg)
            .AddTo(this);
    }

    private void bindAccountName()
    {
        player.Avatar.DisplayName.Subscribe(name => { FameTubeAccountName.text = name; }).AddTo(this);
    }

    private void bindFollowersAndLikes()
    {
        player.Followers.SubscribeToText(FollowerAmountText).AddTo(this);


        // The prestige button shows "?" until every boss is beaten, then the earned followers
        // floored at zero. DistinctUntilChanged stops repeated count changes from re-triggering
        // the same state.
        Observable.CombineLatest(game.EarnedFollowers.Select(e => Math.Max(0, e)),
            player.PrestigeBosses.ObserveCountChanged(true).Select(pl => pl >= Avatar.MaxPrestigeBosses).DistinctUntilChanged(),
            (ef, pres) => !pres ? "?" : ef.ToString())
            .SubscribeToText(FollowerAmountPrestigeButtonText)
            .AddTo(this);

        // Values up to 999999 are shown as plain integers via Floor(6).ToInt(). Larger values are
        // floored to 2 places and formatted by BigString.
        player.PrestigeLikes
            .Select(m => m <= 999999 ? m.Floor(6).ToInt().ToString() : BigString.ToString(m.Floor(2), 2))
            .DistinctUntilChanged()
            .SubscribeToText(PrestigeLikeText).AddTo(this);

        player.PrestigeBosses.ObserveCountChanged(true)
            .Select(pl => pl >= Avatar.MaxPrestigeBosses)
            .SubscribeToActive(PrestigeButton.gameObject)
            .AddTo(this);
    }

    private void bindFameTier() {
        leaderboardService.CurrentLeaderboardTier
            .Subscribe(lt => SetupLeaderboardTierImage(lt))
            .AddTo(this);
    }

    private void bindPrestige()
    {
        // Emits when the parent menu changes from Fametube to anything else. Pairwise needs two
        // values, so the first menu emission alone never fires it.
        var fameTubeClosed = uiState.ParentMenuOpen.Pairwise()
            .Where(m => m.Previous == Menu.Fametube && m.Current != Menu.Fametube)
            .Select(_ => true);

        // First-prestige tutorial. Each time Fametube opens with zero followers, this waits for
        // all bosses beaten and all goals claimed, then opens the popup once. Leaving Fametube
        // cancels the wait through TakeUntil.
        uiState.ParentMenuOpen.Where(m => m == Menu.Fametube)
            .Where(__ => player.Followers.Value == 0)
            .SelectMany(_ => player.PrestigeBosses.ObserveCountChanged(true)
                .Where(pl => pl >= Avatar.MaxPrestigeBosses)
                .Where(__ => player.PlayerGoalsClaimed.Value >= (Avatar.PlayerGoalsCount))
                .Take(1)
                .TakeUntil(fameTubeClosed))
            .Subscribe(_ => uiState.OpenMenu(Menu.TutorialFirstPrestigePopup))
            .AddTo(this);

        // This is checked once, at Start: the first-prestige indicator is only wired when no
        // prestige has been done yet. It lights a single time, as soon as bosses and goals are
        // both complete.
        if (player.PrestigesDone.Value == 0)
        {
            player.PrestigeBosses.ObserveCountChanged(true)
            .Select(pl => pl >= Avatar.MaxPrestigeBosses)
            .CombineLatest(player.PlayerGoalsClaimed,
                (a, b) => a && !(b < (Avatar.PlayerGoalsCount)))
                .Select(showIndicator => showIndicator && player.PrestigesDone.Value == 0)
                .Where(show => show)
                .Take(1)
                .Subscribe(_ => Indicator.SetActive(true)).AddTo(this);
        }

        //new available prestiges
        applicationStateService.StateTransition
            .Where(t => t.IsResuming())
            .Where(_ => player.PrestigesDone.Value > 0 && game.EarnedFollowers.Value >= 0.1 * player.Followers.Value)
            .Select(_ => player.PrestigeBosses.Count >= Avatar.MaxPrestigeBosses)
            .Where(canPrestige => canPrestige)
            .Subscribe(_ => Indicator.SetActive(true)).AddTo(this);

        //On entering Fametube
        uiState.ParentMenuOpen.Where(m => m == Menu.Fametube).Subscribe(_ => Indicator.SetActive(false)).AddTo(this);

        // Each time the PrestigeEntry menu opens, a new PrestigeEntrySequence coroutine is
        // started.
        uiState.MenuOpen.Where(m => m == Menu.PrestigeEntry).Subscribe(_ => StartCoroutine(PrestigeEntrySequence())).AddTo(this);
    }

    private void bindPrestigeConfirmation()
    {
        player.PrestigeLikes
            .Select(pl => pl.Floor(2)).Select(pl => BigString.ToString(pl, 2))
            .SubscribeToText(LikeAmountText).AddTo(this);
        game.EarnedFollowers.Select(e => Math.Max(0, e))
            .Select(ef => "+" + ef.ToString())
            .SubscribeToText(NewFollowersAmountText).AddTo(this);
        // The boost preview scales earned followers by the base percentage, e.g. a base of 10 with
        // 4 earned shows "+40%". Here the number is concatenated directly rather than through
        // BigString.
        game.EarnedFollowers.Select(e => Math.Max(0, e))
            .Select(ef => settings.PrestigeProfitMultiplierBasePercentage * ef)
            .Select(percentage => "+" + percentage + "%")
            .SubscribeToText(LikeBoostText).AddTo(this);
    }

    void bindRenameButtonCooldown()
    {
        // Taps on the field while it is locked show the remaining-time notice. ThrottleFirst lets
        // at most one notice through per 2 seconds.
        FameTubeAccountName.OnPointerClickAsObservable()
            .Where(_ => FameTubeAccountName.interactable == false)
            .ThrottleFirst(TimeSpan.FromSeconds(2))
            .Subscribe(_ => NotifyWaitToRename()).AddTo(this);

        // StartWith makes the cooldown check run immediately instead of waiting for the first
        // minute tick. After that it re-runs every minute and whenever LastNameChangeTimestamp
        // changes.
        var lastNameChange = Observable.Interval(TimeSpan.FromMinutes(1))
            .StartWith(1)
            .CombineLatest(player.LastNameChangeTimestamp, (_, last) => last);

        // Renaming unlocks once more than the cooldown has elapsed in ticks. For example, a
        // 60-minute cooldown needs more than 60 × 600,000,000 = 36,000,000,000 ticks since the
        // last change.
        lastNameChange.Select(last => timeService.NowTicks() - last >
                                            TimeSpan.TicksPerMinute * settings.RenameAvatarCooldownMinutes)
            .Subscribe(canRename => FameTubeAccountName.interactable = canRename)
            .AddTo(this);
    }

    void NotifyWaitToRename()
    {
        // The remaining time is last change plus cooldown minus now, rounded up to whole hours;
        // for example, 90 minutes left is 1.5 hours, which becomes 2.
        var timeLeft =
            System.Math.Ceiling(TimeSpan
                .FromTicks(player.LastNameChangeTimestamp.Value +
                           TimeSpan.TicksPerMinute * settings.RenameAvatarCooldownMinutes - timeService.NowTicks())
                .TotalHours);
        uiState.Notifications.OnNext(new NotificationBanner(loc.Text("CODE.Fametube.AccountNameCooldown", timeLeft)));
    }

    private IEnumerator PrestigeEntrySequence()
    {
        // Marks a prestige as in progress before the one-second pause and the finished-stream
        // comment.
        fametubeService.PrestigeOnGoing.Value = true;
        yield return new WaitForSeconds(1f);

        CommentItem itm =
            InstantiateComment(CommentAvatarPrefab, CommentRight, loc.Text("Prestige.StreamFinished"));

        // Waits until the comment reports it is no longer showing, then destroys it before opening
        // the prestige breakdown menu.
        yield return new WaitUntil(() => !itm.Showing.Value);

        Destroy(itm.gameObject);

        uiState.OpenMenu(Menu.PrestigeBreakdown);
    }

    /// <summary>
    /// The defaults (shown, wait for tap, 1 second blocking, hide after 3 seconds) are passed
    /// unchanged to SetupTutorialComment.
    /// </summary>
    CommentItem InstantiateComment(GameObject g, Transform t, string s, bool show = true, bool waitForTap = true,
        float blockingTime = 1f, float hideAfter = 3f)
    {
        var commentGo = instantiator.Instantiate(g);
        commentGo.transform.SetParent(t, false);
        var comment = commentGo.GetComponent<CommentItem>();
        comment.SetupTutorialComment(s, show, waitForTap, blockingTime, hideAfter);
        return comment;
    }

    void SetupLeaderboardTierImage(LeaderboardTier lt)
    {
        if(m_leaderboardTierImage != null)
        {
            Destroy(m_leaderboardTierImage);
        }

        // The prefab path is built from the tier id; for example, id 3 loads
        // "FameTiers/FameTier_3".
        m_leaderboardTierImage = instantiator.Instantiate("FameTiers/FameTier_" + lt.Id);
        m_leaderboardTierImage.transform.SetParent(FametierImageNode, false);
    }



    /// <summary>
    /// Hides the generated avatar and shows the photo. new Material copies the Image's material, so
    /// setting _MainTex changes only this Image and not a shared material asset.
    /// </summary>
    void SetProfileImage(Texture tex)
    {
        if (ProfileAvatarController.HasValue)
        {
            ProfileAvatarController.Value.gameObject.SetActive(false);
        }

        ProfilePic.SetActive(true);
        ProfileAvatar.SetActive(false);

        Image pp = ProfilePic.GetComponent<Image>();

        Material mat = new Material(pp.material);
        mat.SetTexture("_MainTex", tex);
        pp.material = mat;
    }
    /// <summary>
    /// Shows the avatar container and re-enables the stored avatar, which SetProfileImage may have
    /// deactivated.
    /// </summary>
    void SetProfileAvatar(LeaderboardAvatarController profileAvatar)
    {
        ProfilePic.SetActive(false);
        ProfileAvatar.SetActive(true);

        if(ProfileAvatarController.HasValue)
        {
            ProfileAvatarController.Value.gameObject.SetActive(true);
        }
    }

    LeaderboardAvatarController CreateProfileAvatar()
    {
        // The FEMALE gender picks the female prefab; every other value falls back to the male
        // prefab.
        GameObject genderPrefab = player.Avatar.gender == Avatar.Gender.FEMALE
            ? FemaleItemAvatarPrefab
            : MaleItemAvatarPrefab;
        LeaderboardAvatarController generatedAvatar = leaderboardService.CreateAvatar(genderPrefab, player.Avatar, -1, null);
        generatedAvatar.transform.SetParent(ProfileAvatar.transform, false);

        generatedAvatar.MaxRenderY = float.MaxValue;

        return generatedAvatar;
    }
    #endregion

    #region Button actions

    public void FilterNameField()
    {
        NameInputField.text = Avatar.FilterDisplayName(NameInputField.text);
    }

    public void FilterRenameField()
    {
        FameTubeAccountName.text = Avatar.FilterDisplayName(FameTubeAccountName.text);
    }

    /// <summary>
    /// Filters the typed name, then submits it through SetAccountName.
    /// </summary>
    public void CheckNameField()
    {
        NameInputField.text = Avatar.FilterDisplayName(NameInputField.text);
        SetAccountName();
    }

    /// <summary>
    /// Set before the request is sent, so resubmitting the same text is skipped even when the
    /// earlier attempt failed.
    /// </summary>
    private string latestNameAttempt;

    private void SetAccountName()
    {
        var accountName = NameInputField.text;
        // Empty names and names shorter than Avatar.MinDisplayName are dropped without a request
        // or a notice.
        if (string.IsNullOrEmpty(accountName) || accountName.Length < Avatar.MinDisplayName ||
            latestNameAttempt == accountName)
        {
            return;
        }

        latestNameAttempt = accountName;
        // The checking overlay stays up for the whole request; Finally hides it on success and on
        // error.
        CheckingNicknameOverlay.SetActive(true);
        playfab.UpdateUserDisplayName(accountName)
            .Do(_ => {
                CreateAccountButton.interactable = true;
            })
            .CatchIgnore((PlayFabException pfe) =>
            {
                // Only a taken or profane name shows a notice, but any PlayFab error resets the
                // field to the current display name. The next CatchIgnore does the same reset for
                // any other exception, without a notice.
                if(pfe.error == PlayFabError.NICKNAME_NOT_AVAILABLE || pfe.error == PlayFabError.PROFANE_DISPLAY_NAME)
                {
                    uiState.Notifications.OnNext(new NotificationBanner(loc.Text("CODE.Fametube.AccountNameUnacceptable")));
                }
                NameInputField.text = player.Avatar.DisplayName.Value;
            })
            .CatchIgnore((Exception e) => NameInputField.text = player.Avatar.DisplayName.Value)
            .Finally(() => CheckingNicknameOverlay.SetActive(false))
            .Subscribe(res =>
                {
                    // The stored name comes from the response's DisplayName field, or an empty
                    // string when that field is absent.
                    player.Avatar.DisplayName.Value = res.asString("DisplayName", () => string.Empty);
                }).AddTo(this);
    }

    public void RenameAccount()
    {
        // A name that is too short shows a notice and puts the current display name back into the
        // field.
        if(string.IsNullOrEmpty(FameTubeAccountName.text) || FameTubeAccountName.text.Length < Avatar.MinDisplayName)
        {
            uiState.Notifications.OnNext(new NotificationBanner(loc.Text("CODE.Fametube.AccountNameTooShort")));
            FameTubeAccountName.text = player.Avatar.DisplayName.Value;
        }
        else if(player.Avatar.DisplayName.Value != FameTubeAccountName.text) { 

            // A request is sent only when the text differs from the current name. On success, Do
            // stamps LastNameChangeTimestamp, which restarts the cooldown that
            // bindRenameButtonCooldown watches.
            playfab.UpdateUserDisplayName(FameTubeAccountName.text)
                .Do(_ => {
                    player.LastNameChangeTimestamp.Value = timeService.NowTicks();
                })
                .CatchIgnore((PlayFabException pfe) =>
                {
                    if (pfe.error == PlayFabError.NICKNAME_NOT_AVAILABLE || pfe.error == PlayFabError.PROFANE_DISPLAY_NAME)
                    {
                        uiState.Notifications.OnNext(new NotificationBanner(loc.Text("CODE.Fametube.AccountNameUnacceptable")));
                    }
                    FameTubeAccountName.text = player.Avatar.DisplayName.Value;
                })
                .CatchIgnore((Exception e) => FameTubeAccountName.text = player.Avatar.DisplayName.Value)
                .Subscribe(res =>
                {
                    // As in SetAccountName, the display name comes from the response's DisplayName
                    // field, with an empty string as the fallback.
                    player.Avatar.DisplayName.Value = res.asString("DisplayName", () => string.Empty);
                }).AddTo(this);
        }
    }
    #endregion
}
