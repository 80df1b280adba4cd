/// <summary>
/// A goal of the goal table: its id, the goal, and the localisation key of its description.
/// </summary>
public class PlayerGoalData {
    public int id;
    public PlayerGoal Goal;
    public string DescLocKey;
}
