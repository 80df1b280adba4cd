using System;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The player's place on the level timeline: the current level's data, whether its stage runs,
/// stage completion and the boss level's entry and exit, and the activity streamed at each level.
/// </summary>
public class LevelRunner
{
    [Inject]
    private PlayerData player;
    [Inject]
    private GameSettings settings;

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

    public Subject<bool> CompletedStage = new Subject<bool>();
    public Subject<LevelData> TriggeredStages = new Subject<LevelData>();
    public IObservable<Pair<LevelData>> TriggeredStageTransitions;
    public ReactiveProperty<string> CurrentActivity = Observable.Never<string>().ToReactiveProperty();

    [Inject]
    private void Init()
    {
        LevelDatas = new LevelDataTable(settings);
        CurrentData = player.Level.LevelNumber.Select(level => LevelDatas.Data(level)).ToReactiveProperty();
        TriggeredStageTransitions = TriggeredStages.Pairwise();
    }

    /// <summary>
    /// The activity streamed at level; empty for none.
    /// </summary>
    public string getActivity(long level)
    {
        return string.Empty;
    }

    public void setCurrentActivityCycle(string newActivity)
    {
    }

    public void CompleteStage(bool boss)
    {
    }

    public void enterBossLevel()
    {
    }

    public void goBackToEndOfPreviousLevelFromBoss()
    {
    }
}
