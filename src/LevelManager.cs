/*
 * Drives the level screen's view from reactive game state. It shows either the level node or the
 * boss node and fills the stage progress bar. It also drives the like-stream particles and
 * rebuilds a timeline of level items that ends in one boss item. Start wires the progress bar and
 * node toggles at once, but defers the like stream, stage rewards and timeline until the player's
 * tutorial step reaches 9, 11 and 18. The timeline is rebuilt after a boss level is passed, after
 * a prestige, when the owned-activity count changes, or when the location changes. Its boss item
 * is filled a frame later from the boss runner's per-level boss map.
 */
using System.Collections.Generic;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour {
	[Inject]
	LevelRunner levelRunner;
	[Inject]
	BossRunner bossRunner;
	[Inject]
	GameInstantiator instantiator;
	[Inject]
	PlayerData player;
	[Inject]
	TutorialService tut;
	[Inject]
	GameService game;
	[Inject]
	GameSettings settings;
	[Inject]
    TappingService tappingService;
	[Inject]
	LocalizationService loc;
	[Inject]
	RewardService rewards;
    [Inject]
    FollowersLeaderboardService followersLeaderboardService;

	[SerializeField]
	RenderToTexture renderToTexture;
	[SerializeField]
	ParticleSystem LikeStreamParticles;
	[SerializeField]
	GameObject CommentPrefab;
	[SerializeField]
	Transform CommentNode;
	[SerializeField]
	AvatarManager avatarMgr;
	[SerializeField]
	Slider LevelProgressBar;
	[SerializeField]
	GameObject LevelNode;
	[SerializeField]
	GameObject BossNode;

    [SerializeField]
    GameObject LevelItemPrefab;
    [SerializeField]
    GameObject BossItemPrefab;
    [SerializeField]
    Transform TimeLineNode;
    [SerializeField]
    Transform BossLevelNode;

    [SerializeField]
    GameObject TimelineTutorialBossImage;
    [SerializeField]
    Text TimelineTutorialBossName;

    [SerializeField]
    GameObject StageFinishedFeedback;
    [SerializeField]
    GameObject StageFinishedFeedbackRotation;
    [SerializeField]
    Text StageFinishedFeedbackText;

    [SerializeField]
    GameObject[] StageProgressBlockingGameObjects;

    [SerializeField]
    ParticleSystem StageFinishedCoinParticles;

    /// <summary>
    /// Every timeline item currently shown, including the boss item; each rebuild destroys and
    /// clears them first.
    /// </summary>
    List<GameObject> m_currentTimeLineObjects = new List<GameObject>();

	[SerializeField]
	BossInitManager bossInitManager;

	/// <summary>
	/// The comment item currently on screen, replaced on each new comment.
	/// </summary>
	GameObject m_comment;
	/// <summary>
	/// The pending hide timer for the stage-finished caption, kept so a newer caption can cancel
	/// it.
	/// </summary>
	System.IDisposable m_hideStageFinished;

	[Inject]
	void Init() {
		levelRunner.StageProgressBlockingGameObjects = StageProgressBlockingGameObjects;
	}

	void Start () {
		bindProgressbar();
		bindActive();
		// Take(1) binds each group once, so later tutorial step changes do not bind it again.
		player.TutorialStep.Where(step => step >= 9).Take(1).Subscribe(_ => {
			bindLikeStream();
		}).AddTo(this);
        player.TutorialStep.Where(step => step >= 18).Take(1).Subscribe(_ => {
			bindLevelObjects();
        }).AddTo(this);
        player.TutorialStep.Where(step => step >= 11).Take(1).Subscribe(_ => {
			bindCompleteStage();
        }).AddTo(this);
	}

    void bindLevelObjects() {
        long currentLevel = levelRunner.CurrentData.Value.Level;
        // Start of the current boss block: with an interval of 20, level 45 gives 45 - 5 + 1 = 41,
        // and level 40 also gives 41, because an exact multiple maps to the next block.
        long firstLevel = currentLevel - currentLevel % GameSettings.BOSS_LEVEL_INTERVAL + 1;
        LevelData firstLevelData = levelRunner.LevelDatas.Data(firstLevel);
        // Pairwise only emits from the second value on, so StartWith supplies the first build;
        // after that, the timeline is rebuilt only when a boss level is left for a higher level.
        levelRunner.CurrentData
                   .Pairwise()
                   .Where(p => p.Previous.Type == LevelType.boss && p.Current.Level > p.Previous.Level)
                   .Select(p => p.Current)
                   .StartWith(firstLevelData)
                   .Subscribe(ld => {
                        SetupLevelObjects(ld, true, string.Empty);
                   }).AddTo(this);

        // Skip(1) drops the first emission, so only later prestiges rebuild the timeline.
        player.PrestigesDone.Skip(1)
            .Select(_ => levelRunner.CurrentData.Value)
                .Subscribe(ld => {
                    SetupLevelObjects(ld, true, string.Empty);
                }).AddTo(this);

        player.OwnedActivities.ObserveCountChanged()
            .Select(_ => levelRunner.CurrentData.Value)
            .Subscribe(ld => {
                // The newest owned activity is passed so the refreshed activity cycle includes it.
                SetupLevelObjects(ld, true, player.OwnedActivities.Last());
            }).AddTo(this);

        player.Location.Skip(1)
            .Select(_ => levelRunner.CurrentData.Value)
            .Subscribe(ld => {
                SetupLevelObjects(ld, true, string.Empty);
            }).AddTo(this);
    }

    void bindCompleteStage() {
        rewards.RewardGiven
               .Where(rg => rg.Source == IncomeType.StageCompleted || rg.Source == IncomeType.BossCompleted)
               .Subscribe(rg => {
					HandleNormalStageComplete(rg.Reward.Amount, rg.Source);
               }).AddTo(this);
    }

	void bindActive() {
		// The two nodes are driven by the same flag, one inverted, so only one is active at a
		// time.
		bossRunner.BossLevelActive.SubscribeToActive(BossNode).AddTo(this);
		bossRunner.BossLevelActive.Select(a => !a).SubscribeToActive(LevelNode).AddTo(this);
	}

	void bindProgressbar() {
		// Values up to 999999 are reduced to an int so DistinctUntilChanged passes only
		// whole-number changes; the likes value itself is just a trigger.
		player.PrestigeLikes
			  .Select(pl => pl <= 999999 ? (BigDouble)pl.Floor(6).ToInt() : pl)
			  .DistinctUntilChanged()
			  .CombineLatest(levelRunner.CurrentData, (_, ld) => (player.BufferedLikes.Value / ld.LikesToCompleteStage).ToFloat())
			  .Where(_ => levelRunner.StageActivated.Value)
			  .Merge(levelRunner.CompletedStage.Select(s => 1.0f))
			  .DistinctUntilChanged()
			  .Subscribe(progress => {
				LevelProgressBar.value = progress;
			  })
			  .AddTo(this);
    }

    /// <summary>
    /// Rebuilds the timeline for the block containing ld: 19 level items under TimeLineNode, then
    /// one boss item for the level after them under BossLevelNode.
    /// </summary>
    void SetupLevelObjects(LevelData ld, bool refreshActivityCycle = false, string newActivity = "") {
        for (int i = 0; i < m_currentTimeLineObjects.Count; i++) {
            m_currentTimeLineObjects[i].DestroyAndNotify();
        }

        m_currentTimeLineObjects.Clear();

        if (refreshActivityCycle) {
            levelRunner.setCurrentActivityCycle(newActivity);
        }

        long firstLevel = ld.Level - ld.Level % GameSettings.BOSS_LEVEL_INTERVAL + 1;
        ld = levelRunner.LevelDatas.Data(firstLevel);

        for (int i = 1; i <= 19; i++) {
            var timeLineItem = instantiator.Instantiate(LevelItemPrefab);
            timeLineItem.transform.SetParent(TimeLineNode, false);
            timeLineItem.GetComponent<LevelItem>().SetupLevelItem(ld, levelRunner.getActivity(ld.Level));
            m_currentTimeLineObjects.Add(timeLineItem);

            // Advances to the next level, so after the loop ld is the level that follows the 19th
            // item.
            ld = levelRunner.LevelDatas.next(ld.Level);
        }

        var bossTimeLineItem = instantiator.Instantiate(BossItemPrefab);
        bossTimeLineItem.transform.SetParent(BossLevelNode, false);
        //one-frame delay is needed, otherwise bosses are not yet distributed
        SetupBossItem(bossTimeLineItem, ld, 1);
        m_currentTimeLineObjects.Add(bossTimeLineItem);
    }

    /// <summary>
    /// Keeps the item hidden until a boss exists for its level, then fills it; with a delay it
    /// waits that many Update frames first.
    /// </summary>
    void SetupBossItem(GameObject item, LevelData ld, int delayRenderFrames = 0) {
        item.SetActive(false);
        (delayRenderFrames <= 0 ? Observable.Return(0L) : Observable.TimerFrame(delayRenderFrames, FrameCountType.Update)).Subscribe(_ => {
			if (bossRunner.LevelBosses.ContainsKey(ld.Level)) {
				SetBossItemTexture(item, ld);
			}
        }).AddTo(item);

        // Refills the item whenever the boss stored for this level is replaced.
        bossRunner.LevelBosses.ObserveReplace()
            .Where(entry => entry.Key == ld.Level)
                .Subscribe(entry => {
				SetBossItemTexture(item, ld);
			}).AddTo(item);
    }

	/// <summary>
	/// Renders the boss for ld's level into the item and also sets it as player.NextBoss and the
	/// current boss avatar.
	/// </summary>
	void SetBossItemTexture(GameObject item, LevelData ld) {
		var boss = bossRunner.LevelBosses[ld.Level];

		player.NextBoss = boss;
		var bossTier = instantiator.Instantiate("FameTiers/FameTier_" + boss.leaderboardTier.ToString());
		bossInitManager.SetupTierImages(boss.leaderboardTier, followersLeaderboardService.CurrentLeaderboardTier.Value.Id);
		var bossTexture = RenderAvatarToTexture(boss.avatar);
		item.GetComponent<BossLevelItem>().SetupBossLevelItem(ld, bossTexture, player, levelRunner, bossTier, boss.avatar.DisplayName.Value);
		item.SetActive(true);

		if (!tut.InitialTutorialComplete.Value) {
			var image = TimelineTutorialBossImage.GetComponent<Image>();

			// A new material is made so the texture change does not alter the image's shared
			// material.
			var mat = new Material(image.material);
			mat.SetTexture("_MainTex", bossTexture);
			image.material = mat;
			TimelineTutorialBossName.text = boss.avatar.DisplayName.Value;
		}

		bossRunner.CurrentBossAvatar.Value = boss.avatar;
    }

    /// <summary>
    /// Shows one random localized comment for 3 seconds, replacing any earlier one.
    /// </summary>
    void InstantiateComment() {
        if (m_comment != null) {
            m_comment.DestroyAndNotify();
        }

        m_comment = instantiator.Instantiate(CommentPrefab);
        m_comment.transform.SetParent(CommentNode, false);

        int random = GameService.RandomNumber(1, 22);
        string key = "core.comment" + random;
        string comment = string.Empty;
        // Rolls 1–3 use a parameterized key: 1 and 2 insert the stage's likes target, 3 inserts a
        // fixed name, e.g. roll 2 reads "core.comment2.parameterX1".
        if (random <= 3) {
            key += ".parameterX1";
        }

        if (random <= 2) {
			comment = loc.Text(key, levelRunner.CurrentData.Value.LikesToCompleteStage.ToString(2));
        } else if (random == 3) {
			comment = loc.Text(key, "n00b1337");
        } else {
			comment = loc.Text(key);
        }
        m_comment.GetComponent<CommentItem>().SetupComment(comment);

        // The local copy makes the timer destroy this exact comment even after m_comment points to
        // a newer one; the null check skips it if Unity already destroyed it.
        var shownComment = m_comment;
        Observable.Timer(System.TimeSpan.FromSeconds(3)).Where(_ => shownComment != null).Subscribe(_ => {
            shownComment.DestroyAndNotify();
        }).AddTo(this);
    }

    /// <summary>
    /// Builds a temporary boss avatar under the render node, offsets it downward, captures it, then
    /// destroys it and returns only the texture.
    /// </summary>
    Texture RenderAvatarToTexture(Avatar avatar) {
        GameObject avatarGo = avatarMgr.CreateBossAvatar(avatar, renderToTexture.ContentNode).gameObject;
        avatarGo.transform.localPosition = new Vector3(0f, -8.5f, 0f);
        Texture texture = renderToTexture.RenderFromCamera(avatarGo);
        avatarGo.DestroyAndNotify();
        return texture;
    }

    void HandleNormalStageComplete(BigDouble coins, IncomeType it) {
        // Coin burst is capped at 30 particles for bosses and 10 otherwise, e.g. 4 coins emit 4
        // and a large stage reward emits 10.
        int textureCoinCount = BigDouble.Min((BigDouble)(it == IncomeType.BossCompleted ? 30 : 10), coins).ToInt();

        StageFinishedCoinParticles.Emit(textureCoinCount);
    }

	/// <summary>
	/// Caps the shown count at the target, so 1500 of 1000 reads as the target over itself.
	/// </summary>
	string LikeProgressText(BigDouble c, BigDouble toComplete) {
        return (c < toComplete ? c : toComplete).Floor(2).ToString(2) + "/" + toComplete.Floor(2).ToString(2);
    }

    void bindLikeStream() {
		game.TotalEarningsPerSecond.Where(eps => eps == 0).Subscribe(_ => {
			var emission = LikeStreamParticles.emission;
            emission.rateOverTime = 0.0f;
        }).AddTo(this);
		// Emission factor is clamped to 1, so the rate runs from 1 to 13 particles per second;
		// zero earnings stop emission entirely.
		game.TotalEarningsPerSecond.Where(eps => eps > 0).Select(eps => BigDouble.Min(1.0f, GameSettings.LIKESTREAM_PARTICLE_EMISSION_COEFFICIENT * eps).ToFloat()).Subscribe(emissionFactor => {
			var emission = LikeStreamParticles.emission;

            emission.rateOverTime = 1.0f + emissionFactor * 12.0f;
        }).AddTo(this);

		tappingService.TappingIntensityCurve
					  .Subscribe(ti => {
					    var main = LikeStreamParticles.main;

			            var curvedSpeed = main.startSpeed;
			            // Tap intensity widens particle speed: 0 gives 0.1–0.3, 1 gives 0.4–2.0.
			            curvedSpeed.constantMin = 0.1f + ti * 0.3f;
			            curvedSpeed.constantMax = 0.3f + ti * 1.7f;
			            main.startSpeed = curvedSpeed;
					  })
					  .AddTo(this);
		// While earning, every 9 taps emit one extra particle.
		tappingService.Taps.Where(_ => game.TotalEarningsPerSecond.Value > 0).Buffer(9).Subscribe(_ => {
    	    LikeStreamParticles.Emit(1);
        }).AddTo(this);
		// With no earnings, each whole-number change in prestige likes emits one particle instead.
		player.PrestigeLikes.Where(pl => game.TotalEarningsPerSecond.Value == 0).Select(pl => pl <= 999999 ? (BigDouble)pl.Floor(6).ToInt() : pl)
							.DistinctUntilChanged()
							.Subscribe(_ => {
							  LikeStreamParticles.Emit(1);
							}).AddTo(this);

        // When a new stage triggers, the one just left is the finished stage; boss stages get no
        // caption.
        levelRunner.TriggeredStages
                   .Pairwise()
                   .Select(ts => ts.Previous)
                   .Where(ts => ts.Type != LevelType.boss)
                   .Select(ld => levelRunner.getActivity(ld.Level))
                   .Subscribe(activity => {
                        showStageFinishedFeedback(createFeedbackText(activity));
                   })
                   .AddTo(this);
	}

    void showStageFinishedFeedback(string s) {
        StageFinishedFeedbackText.text = s;
        // Gives each caption a small random tilt.
        StageFinishedFeedbackRotation.transform.rotation = Quaternion.Euler(0, 0, GameService.RandomNumber(-15, 16));

        if (StageFinishedFeedback.activeSelf) {
            StageFinishedFeedback.SetActive(false);
            //delay a little to force re-trigger of the Unity animation
            Observable.TimerFrame(2).Subscribe(_ => {
                StageFinishedFeedback.SetActive(true);
                hideStageFinishedAfterDelay();
            }).AddTo(this);
        }
        else {
            StageFinishedFeedback.SetActive(true);
            hideStageFinishedAfterDelay();
        }
    }

    void hideStageFinishedAfterDelay() {
        // The check skips hiding the caption if it is already inactive; a re-shown caption
        // replaces the earlier timer.
        m_hideStageFinished?.Dispose();
        // The timer is also disposed with this component.
        m_hideStageFinished = Observable.Timer(System.TimeSpan.FromSeconds(0.8f)).Where(_ => StageFinishedFeedback.activeSelf).Subscribe(_ => {
            StageFinishedFeedback.SetActive(false);
        }).AddTo(this);
    }
    
    /// <summary>
    /// Picks a key group from a first roll and a variant from a second: generic, generic for the
    /// streaming theme, or activity-specific, e.g. activity A with variant 2 gives
    /// "StageFinishedFeedback.A2".
    /// </summary>
    string createFeedbackText(string activity) {
        int random = GameService.RandomNumber(1, 5);
        string key = "StageFinishedFeedback.";
        if (random <= 2)
        {
            random = GameService.RandomNumber(1, 6);
            key += "Generic" + random;
        }
        else if (random == 3)
        {
            random = GameService.RandomNumber(1, 4);
            key += "Generic." + player.StreamingTheme.Value + random;
        }
        else if (random == 4)
        {
            random = GameService.RandomNumber(1, 4);
            key += activity + random;
        }

        return loc.Text(key);
    }
}
