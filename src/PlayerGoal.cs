/// <summary>
/// What a goal asks, by type; subclasses carry the type's details.
/// </summary>
public class PlayerGoal {
    public PlayerGoalType Type;
}
