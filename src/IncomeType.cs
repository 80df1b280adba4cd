/// <summary>
/// Where funds came from (analytics and reward reasons use its name).
/// </summary>
public enum IncomeType
{
    Agents,
    StageCompleted,
    BossCompleted,
    Prestige,
    WardrobePurchase,
    MegaGoalReward,
    MiniGoalReward,
    WelcomeBack,
    Iap,
    Debug,
    Tap
}
