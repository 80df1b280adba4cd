/// <summary>
/// Stage of a boss fight on screen; NONE outside one.
/// </summary>
public enum UILevelState
{
    NONE = 0,
    BOSS_LEVEL_INIT,
    BOSS_LEVEL_COMPLETED,
    BOSS_LEVEL_FAILED
}
