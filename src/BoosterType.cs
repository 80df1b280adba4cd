/// <summary>
/// Kind of a milestone or upgrade booster; the names are read from the tables ("profitX2").
/// </summary>
public enum BoosterType
{
    none = 0,
    profit,
    cutTime
}
