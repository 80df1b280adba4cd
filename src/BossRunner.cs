/*
 * Drives boss stages from the level runner's current level data: it picks a boss player for each
 * upcoming boss level, counts a timer down while a boss stage runs, and decides pass or fail. The
 * timer feeds BossLevelActive, which yields BossStarts and BossEnds, and the likes collected
 * between them are checked against the stage's requirement. PassedBoss carries the result: true
 * clears the boss unlock, records the beaten boss and completes the stage, and false shows the
 * failed state. The m_passedBoss and m_outOfTime flags are cleared at each start and keep one boss
 * from both passing and failing.
 */
using System;
using System.Linq;
using Big;
using UniRx;
using UnityEngine;
using Zenject;
using Time = UnityEngine.Time;

public class BossRunner : IInitializable {

    [Inject(Id = "Root")] public GameObject root;

    [Inject] LevelRunner levelRunner;
    [Inject] PlayerData player;
    [Inject] GameSettings settings;
    [Inject] SocialPlatformService socialPlatformService;

    [Inject] UIState uiState;
    [Inject] GameService game;
    [Inject] TappingService tappingService;

    public ReactiveProperty<LevelData> BossLevelData;
    public IObservable<LevelData> NextBossLevelData;

    // --- Boss State
    public ReactiveProperty<Avatar> CurrentBossAvatar = Observable.Never<Avatar>().ToReactiveProperty();
    public ReactiveDictionary<long, PublicPlayerData> LevelBosses = new ReactiveDictionary<long, PublicPlayerData>();
    public FloatReactiveProperty BossTimer = new FloatReactiveProperty(0);
    public ReactiveProperty<bool> BossLevelActive = new ReactiveProperty<bool>();
    public IObservable<bool> BossStarts;
    public IObservable<bool> BossEnds;

    // --- Boss Level State
    bool m_passedBoss = false;
    bool m_outOfTime = false;
    public Subject<bool> PassedBoss = new Subject<bool>();
    public ReactiveProperty<BigDouble> BossLikesCollected = new ReactiveProperty<BigDouble>(0);

    [Inject]
    void Init() {
        // Keeps only boss-type data, so after a boss stage it still holds that stage until the
        // next boss level is current; the pass check reads its requirement from here.
        BossLevelData = levelRunner.CurrentData.Where(cd => cd.Type == LevelType.boss).ToReactiveProperty();
    }

    public void Initialize() {

        // The next-boss stream below always lands on a later multiple, so a session that begins on
        // a boss level needs its boss assigned here.
        if (levelRunner.CurrentData.Value.Level % GameSettings.BOSS_LEVEL_INTERVAL == 0) {
            LevelBosses[(int)levelRunner.CurrentData.Value.Level] = socialPlatformService.GetNextBossByDifficulty(BossDifficulty.normal);
        }

        // Rounds down to a multiple of the interval and adds one interval: with an interval of 10,
        // level 23 gives 30 and level 30 gives 40. Distinct drops every level already seen, not
        // just repeats in a row, so each boss level is set up at most once.
        var nextBossLevel = levelRunner.CurrentData
            .Select(cd => cd.Level - (cd.Level % GameSettings.BOSS_LEVEL_INTERVAL) + GameSettings.BOSS_LEVEL_INTERVAL)
            .Distinct();

        NextBossLevelData = nextBossLevel
            .Select(lvl => levelRunner.LevelDatas.Data(lvl));

        NextBossLevelData
            .Subscribe(ld => SetupLevelBoss(ld))
            .AddTo(root);

        // --- When we get to the boss level, set our target
        levelRunner.CurrentData
            .Select(cd => levelRunner.StageActivated.Where(a => a).Select(_ => cd)).Switch()
            .Subscribe(cd => BossTimer.Value = cd.Type == LevelType.boss ? settings.BossLevelDurationSeconds : 0f)
            .AddTo(root);

        // --- The boss timer is active if we are above 0
        BossLevelActive = BossTimer.Select(t => t > 0).DistinctUntilChanged().ToReactiveProperty();

        // --- Ticker
        Observable.EveryUpdate()
            .Where(_ => BossLevelActive.Value)
            .Select(_ => Mathf.Max(0f, BossTimer.Value - Time.deltaTime))
            .Subscribe(t => BossTimer.Value = t)
            .AddTo(root);

        // --- Boss Level Start & Stop
        BossStarts = BossLevelActive
            .Where(a => a);

        // Each start subscribes to BossLevelActive, which replays its current true; the Where
        // skips that value so only the next false ends that boss, and Switch follows only the
        // latest start.
        BossEnds = BossStarts.Select(_ => BossLevelActive.Where(b => !b)).Switch();

        // --- Unlock Boss Level On Boss Level Start
        BossStarts.Subscribe(_ => player.Level.BossLevelAvailable.Value = true).AddTo(root);

        // --- Track how many likes a player collected
        var bossLikesCollectedStream = BossStarts.SelectMany(_ => collectsDuringBoss());
        BossLikesCollected = bossLikesCollectedStream.ToReactiveProperty();

        // --- Reset BossLikesCollected each time we go into a boss
        BossStarts.Subscribe(_ => BossLikesCollected.Value = 0).AddTo(root);

        // --- Boss start and end prober
        BossStarts.Subscribe(_ => {
            m_passedBoss = false;
            m_outOfTime = false;
        }).AddTo(root);
        
        // --- Check to see if we beat the boss
        bossLikesCollectedStream
            .Where(c => c >= BossLevelData.Value.LikesToCompleteStage)
            .Where(_ => !m_outOfTime)
            .Subscribe(_ => {
                // The flag is set before the timer is zeroed because zeroing makes BossLevelActive
                // false and fires BossEnds right away, and the failure handler reads this flag.
                m_passedBoss = true;
                PassedBoss.OnNext(m_passedBoss);
                BossTimer.Value = 0;
            })
            .AddTo(root);

        // --- Check to see if we failed a boss level
        BossEnds
            .Where(_ => !m_passedBoss)
            .Subscribe(_ => {
                m_outOfTime = true;
                PassedBoss.OnNext(false);
            }).AddTo(root);

        // --- Remove boss level unlock after passing boss
        PassedBoss
            .Where(p => p)
            .Subscribe(_ => player.Level.BossLevelAvailable.Value = false)
            .AddTo(root);

        // Beaten bosses join PrestigeBosses only while fewer than Avatar.MaxPrestigeBosses are
        // stored; the lifetime count rises either way.
        PassedBoss
            .Where(p => p)
            .Subscribe(_ => {
                player.LifeTimeBossesBeat.Value++;
                if (player.PrestigeBosses.Count < Avatar.MaxPrestigeBosses) {
                    player.PrestigeBosses.Add(CurrentBossAvatar.Value);
                }
                CurrentBossAvatar.Value = null;
            })
            .AddTo(root);

        // --- Complete stage if we pass boss, don't if we don't have the UI closed
        PassedBoss
            .Where(p => p)
            .Subscribe(_ => levelRunner.CompleteStage(true))
            .AddTo(root);

        PassedBoss
            .Where(p => !p && !levelRunner.LeftBossFight.Value)
            .Subscribe(_ => uiState.LevelState.Value = UILevelState.BOSS_LEVEL_FAILED)
            .AddTo(root);
    }

    private void SetupLevelBoss(LevelData ld) {
        long next_boss_level = ld.Level;

        // Difficulty uses earnings per second at the moment this level becomes the next boss
        // level, not when the level is reached.
        BossDifficulty difficulty = getBossDifficulty(ld.LikesToCompleteStage, game.TotalEarningsPerSecond.Value);
        PublicPlayerData boss = socialPlatformService.GetNextBossByDifficulty(difficulty);

        LevelBosses[next_boss_level] = boss;
    }

    private IObservable<BigDouble> collectsDuringBoss() {
        return player.BufferedLikes
            .TakeUntil(BossEnds);
    }

    /// <summary>
    /// Builds four thresholds: likes per second over the whole boss duration, plus tap likes for 1,
    /// 8, 12 or 18 times the duration. With 30 s, 10 likes per tap and 100 likes per second, the
    /// base is 3000 and the thresholds are 3300, 5400, 6600 and 8400, so a requirement of 7000 is
    /// hard. Comparisons are strict, so a requirement equal to a threshold gets the easier level.
    /// </summary>
    public BossDifficulty getBossDifficulty(BigDouble likeReq, BigDouble lps) {

        BigDouble lpsPotential = lps * settings.BossLevelDurationSeconds;
        BigDouble veryEasyBT = (1.0f * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + lpsPotential;
        BigDouble easyBT = (8.0f * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + lpsPotential;
        BigDouble normalBT = (12.0f * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + lpsPotential;
        BigDouble hardBT = (18.0f * settings.BossLevelDurationSeconds) * tappingService.AverageLikesFromTap + lpsPotential;

        if (likeReq > hardBT) {
            return BossDifficulty.impossible;
        } else if (likeReq > normalBT) {
            return BossDifficulty.hard;
        } else if (likeReq > easyBT) {
            return BossDifficulty.normal;
        } else if (likeReq > veryEasyBT) {
            return BossDifficulty.easy;
        } else {
            return BossDifficulty.veryEasy;
        }
    }

}
