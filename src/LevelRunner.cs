using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's place on the level timeline: the current level's data, whether its stage runs,
/// stage completion and the boss level's entry and exit, and the activity streamed at each level.
/// </summary>
public class LevelRunner
{
    /// <summary>
    /// Levels in a row that stream the same activity.
    /// </summary>
    public const long ACTIVITY_LEVELS = 5;

    [Inject]
    private PlayerData player;
    [Inject]
    private GameSettings settings;
    [Inject]
    private RewardService rewards;
    [Inject]
    private UIState uiState;
    [Inject]
    private Locations locations;
    [Inject(Id = "Root")]
    private GameObject root;

    public LevelDataTable LevelDatas;

    /// <summary>
    /// The data of the player's level.
    /// </summary>
    public ReactiveProperty<LevelData> CurrentData;

    /// <summary>
    /// True while the current stage collects likes.
    /// </summary>
    public ReactiveProperty<bool> StageActivated = new ReactiveProperty<bool>(true);

    /// <summary>
    /// True when the player left the last boss fight instead of finishing it.
    /// </summary>
    public ReactiveProperty<bool> LeftBossFight = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Objects whose presence on screen holds back stage progress.
    /// </summary>
    public GameObject[] StageProgressBlockingGameObjects = new GameObject[0];

    /// <summary>
    /// Each completed stage: true for a boss.
    /// </summary>
    public Subject<bool> CompletedStage = new Subject<bool>();

    /// <summary>
    /// The level of each stage that starts collecting likes (the current one first).
    /// </summary>
    public IObservable<LevelData> TriggeredStages;
    public IObservable<Pair<LevelData>> TriggeredStageTransitions;
    public ReactiveProperty<string> CurrentActivity = Observable.Never<string>().ToReactiveProperty();

    // The activities in turn, one for every ACTIVITY_LEVELS levels, shifted by m_activityOffset.
    private List<string> m_activityCycle = new List<string>();
    private long m_activityOffset;

    [Inject]
    private void Init()
    {
        LevelDatas = new LevelDataTable(settings);
        CurrentData = player.Level.LevelNumber.Select(level => LevelDatas.Data(level)).ToReactiveProperty();
        TriggeredStages = StageActivated.Where(a => a).Select(_ => CurrentData.Value);
        TriggeredStageTransitions = TriggeredStages.Pairwise();

        player.Level.LevelNumber.Where(level => level > player.MaxLevelAchieved.Value)
            .Subscribe(level => player.MaxLevelAchieved.Value = level).AddTo(root);

        setCurrentActivityCycle(string.Empty);
        CurrentData.Subscribe(ld => CurrentActivity.Value = getActivity(ld.Level)).AddTo(root);

        // A normal stage completes on the first frame its likes are in, unless a blocking object
        // shows or the boss fight ahead was already started (it is entered from the timeline).
        Observable.EveryUpdate()
            .Where(_ => StageActivated.Value && CurrentData.Value.Type == LevelType.normal
                && player.BufferedLikes.Value >= CurrentData.Value.LikesToCompleteStage
                && !(player.Level.BossLevelAvailable.Value && LevelDatas.next(CurrentData.Value.Level).Type == LevelType.boss)
                && !StageProgressBlockingGameObjects.Any(go => go.activeInHierarchy))
            .Subscribe(_ => CompleteStage(false))
            .AddTo(root);

        // The boss fight goes live with its menu, after the intro.
        uiState.MenuOpen.Where(m => m == Menu.BossActive && CurrentData.Value.Type == LevelType.boss)
            .Subscribe(_ => StageActivated.Value = true)
            .AddTo(root);

        // A game saved on a boss level resumes at the boss's intro.
        if (CurrentData.Value.Type == LevelType.boss)
        {
            enterBossLevel();
        }
    }

    /// <summary>
    /// The activity streamed at level.
    /// </summary>
    public string getActivity(long level)
    {
        return m_activityCycle[(int)(((level - 1) / ACTIVITY_LEVELS + m_activityOffset) % m_activityCycle.Count)];
    }

    /// <summary>
    /// The activities of the streaming theme take turns: the theme's first one and those the
    /// player owns. A new activity streams from the current level on.
    /// </summary>
    public void setCurrentActivityCycle(string newActivity)
    {
        List<string> activities = locations.LocationActivities[player.StreamingTheme.Value];
        m_activityCycle = activities.Where((a, i) => i == 0 || player.OwnedActivities.Contains(a)).ToList();
        long run = (player.Level.LevelNumber.Value - 1) / ACTIVITY_LEVELS;
        int index = m_activityCycle.IndexOf(newActivity);
        m_activityOffset = index < 0 ? 0 : ((index - run) % m_activityCycle.Count + m_activityCycle.Count) % m_activityCycle.Count;
        CurrentActivity.Value = getActivity(player.Level.LevelNumber.Value);
    }

    /// <summary>
    /// Pays the stage's coins and moves on to the next stage or level; the level before a boss
    /// level leads into the boss fight.
    /// </summary>
    public void CompleteStage(bool boss)
    {
        LevelData ld = CurrentData.Value;
        StageActivated.Value = false;
        rewards.GiveReward(new Reward { Type = RewardType.addToCoins, Amount = LevelDatas.CoinReward(ld) },
            boss ? IncomeType.BossCompleted : IncomeType.StageCompleted);
        CompletedStage.OnNext(boss);
        if (boss)
        {
            uiState.LevelState.Value = UILevelState.BOSS_LEVEL_COMPLETED;
        }

        if (player.Level.StageNumber.Value < ld.Stages)
        {
            player.Level.StageNumber.Value++;
        }
        else if (LevelDatas.next(ld.Level).Type == LevelType.boss)
        {
            enterBossLevel();
            return;
        }
        else
        {
            player.Level.StageNumber.Value = 1;
            player.Level.LevelNumber.Value = ld.Level + 1;
        }
        StageActivated.Value = true;
        // Reset once the stage runs again, so that a won boss fight keeps its collected likes.
        player.BufferedLikes.Value = 0;
    }

    /// <summary>
    /// Moves to the boss level of the current twenty and starts its intro; the fight goes live
    /// when the intro ends.
    /// </summary>
    public void enterBossLevel()
    {
        long level = CurrentData.Value.Level;
        StageActivated.Value = false;
        LeftBossFight.Value = false;
        player.BufferedLikes.Value = 0;
        player.Level.StageNumber.Value = 1;
        player.Level.LevelNumber.Value = (level - 1) / GameSettings.BOSS_LEVEL_INTERVAL * GameSettings.BOSS_LEVEL_INTERVAL + GameSettings.BOSS_LEVEL_INTERVAL;
        uiState.LevelState.SetValueAndForceNotify(UILevelState.BOSS_LEVEL_INIT);
    }

    /// <summary>
    /// Back to the last stage of the level before the boss, its likes complete; the stage stays
    /// inactive until the caller starts it again.
    /// </summary>
    public void goBackToEndOfPreviousLevelFromBoss()
    {
        StageActivated.Value = false;
        player.Level.LevelNumber.Value = CurrentData.Value.Level - 1;
        player.Level.StageNumber.Value = CurrentData.Value.Stages;
        player.BufferedLikes.Value = CurrentData.Value.LikesToCompleteStage;
    }
}
