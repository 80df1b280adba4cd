using UniRx;

/// <summary>
/// Where the player is on the timeline: level and stage (both from 1), and whether the boss
/// level can be entered.
/// </summary>
public class Level {
    public LongReactiveProperty LevelNumber = new LongReactiveProperty(1);
    public IntReactiveProperty StageNumber = new IntReactiveProperty(1);
    public BoolReactiveProperty BossLevelAvailable = new BoolReactiveProperty(false);
}
