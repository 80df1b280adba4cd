using System;
using UniRx;

/// <summary>
/// The player's goals: the active ones, the one the banner shows (null for none), and the goals
/// completed or skipped.
/// </summary>
public class PlayerGoals
{
    public ReactiveCollection<PlayerGoalItem> CurrentActiveGoals = new ReactiveCollection<PlayerGoalItem>();
    public ReactiveProperty<PlayerGoalItem> CurrentBannerGoalItem = new ReactiveProperty<PlayerGoalItem>();
    public Subject<PlayerGoalItem> GoalCompleted = new Subject<PlayerGoalItem>();
    public Subject<PlayerGoalItem> GoalSkipped = new Subject<PlayerGoalItem>();
}
