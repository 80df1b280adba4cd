using System;

/// <summary>
/// An active player goal: what it asks (Data), the player's progress on it (State), whether it
/// is completed, and the superstar avatar who gives it.
/// </summary>
public class PlayerGoalItem {
    public PlayerGoalData Data;
    public PlayerGoalState State;
    public IObservable<bool> Completed;
    public IObservable<Avatar> Avatar;
}
