using Big;

/// <summary>
/// The player's progress on a goal: the agent and amount it targets, and when it was created
/// (UTC ticks).
/// </summary>
public class PlayerGoalState {
    public string AgentName;
    public BigDouble TargetAmount;
    public long CreatedTimeStamp;
}
