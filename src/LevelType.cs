public enum LevelType
{
    /// <summary>
    /// normal is 0, so a default LevelType value is normal.
    /// </summary>
    normal = 0,
    boss
}
