/// <summary>
/// Achievement service whose unlock, reset and progress methods do nothing.
/// </summary>
public class PS4AchievementsService : IAchievementService
{
    public void ResetAchievements()
    {
    }

    public void SetGameProgress(float completionPercent)
    {
    }

    public void UnlockAchievement(Achievements achievement)
    {
    }
}
