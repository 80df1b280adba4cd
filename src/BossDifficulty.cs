/// <summary>
/// How hard a boss is, easiest first.
/// </summary>
public enum BossDifficulty
{
    veryEasy,
    easy,
    normal,
    hard,
    impossible
}
