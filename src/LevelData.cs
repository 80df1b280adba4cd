using Big;

/// <summary>
/// A level's requirements: its number and type, the likes each of its stages needs and how many
/// stages it has.
/// </summary>
public class LevelData {
    public long Level;
    public LevelType Type;
    public BigDouble LikesToCompleteStage;
    public int Stages;
}
