/// <summary>
/// Contract for unlocking achievements, resetting them and reporting completion as a float
/// percentage.
/// </summary>
public interface IAchievementService
{
    void UnlockAchievement(Achievements achievement);
    void ResetAchievements();

    void SetGameProgress(float completionPercent);
}
