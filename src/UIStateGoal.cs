/// <summary>
/// A goal completed by opening a menu.
/// </summary>
public class UIStateGoal : PlayerGoal {
    public Menu Menu;

    public UIStateGoal() {
        Type = PlayerGoalType.uistate;
    }
}
