using Zenject;

/// <summary>
/// The platform achievements.
/// </summary>
public class AchievementService
{
    [Inject]
    private PlayerData player;

    /// <summary>
    /// Forgets the unlocked achievements (a debug action), so they can be unlocked again.
    /// </summary>
    public void ResetAchievements()
    {
        player.UnlockedAchievementIDs.Clear();
    }
}
