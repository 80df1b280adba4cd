/// <summary>
/// What a player goal asks: invest in an agent up to a level, or open a menu (uistate).
/// </summary>
public enum PlayerGoalType
{
    invest,
    uistate
}
