using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The tutorial's steps: their names, the player's step (PlayerData.TutorialStep) and the
/// completion flags that gate the screens.
/// </summary>
public class TutorialService
{
    /// <summary>
    /// The first goals are the goals tutorial; the goal banner shows from this many on.
    /// </summary>
    public const int TutorialGoals = 3;

    [Inject]
    private PlayerData player;

    [Inject(Id = "Root")]
    private GameObject root;

    /// <summary>
    /// Step names, indexed by step number; the last one is the completed tutorial.
    /// </summary>
    public List<string> TutorialData = new List<string>();

    public ReactiveProperty<bool> InitialTutorialComplete = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> PlayerGoalsTutorialComplete = new ReactiveProperty<bool>(false);

    [Inject]
    void Init()
    {
        TutorialData = TSVParser.parser.parseResource("tutorial_steps").Skip(1).Select(line => line[1]).ToList();
        player.TutorialStep.Subscribe(step => InitialTutorialComplete.Value = step >= TutorialData.Count - 1).AddTo(root);
        player.PlayerGoalsCompleted.Subscribe(c => PlayerGoalsTutorialComplete.Value = c >= TutorialGoals).AddTo(root);
    }

    public void NextTutorialStep()
    {
        player.TutorialStep.Value++;
    }

    /// <summary>
    /// Moves to the last step and counts the goals tutorial as completed and claimed; the mega
    /// reward step moves on with each claim skipped, as a real claim moves it.
    /// </summary>
    public void SkipAllTutorials()
    {
        player.TutorialStep.Value = Mathf.Max(player.TutorialStep.Value, TutorialData.Count - 1);
        int skipped = TutorialGoals - player.PlayerGoalsClaimed.Value;
        if (skipped > 0)
        {
            player.PlayerGoalsMegaRewardStep.Value += skipped;
            player.PlayerGoalsClaimed.Value = TutorialGoals;
        }
        player.PlayerGoalsCompleted.Value = Mathf.Max(player.PlayerGoalsCompleted.Value, TutorialGoals);
    }
}
