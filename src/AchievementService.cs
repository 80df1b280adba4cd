/// <summary>
/// The platform achievements.
/// </summary>
public class AchievementService
{
    public void ResetAchievements()
    {
    }
}
