using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static fan-out point for achievements; every registered service receives each call.
/// </summary>
public class AchievementsManager
{
    private static List<IAchievementService> services = new List<IAchievementService>();

    /// <summary>
    /// Services are never removed and duplicates are not checked, so registering twice delivers
    /// each unlock twice.
    /// </summary>
    public static void RegisterService(IAchievementService service)
    {
        services.Add(service);
    }

    /// <summary>
    /// Worst-case reliable achievement tracking method.
    /// Call once upon reaching a goal or beating an obstacle.
    /// The service connector might has to check if the goal was already checked.
    /// </summary>
    /// <param name="achievement">Name of the achievement</param>
    public static void UnlockAchievement(Achievements achievement)
    {
        // An empty list is reported as an error and the unlock is dropped, not queued for later.
        if (services.Count == 0)
        {
            Debug.LogError("No achivement service initialized.");
            return;
        }
        foreach (var service in services)
        {
            service.UnlockAchievement(achievement);
        }
        Debug.Log("Unlocked:" + achievement);
    }

    /// <summary>
    /// Debug feature.
    /// </summary>
    public static void ResetAchievements()
    {
        // services is initialised at declaration and never set to null, so this check never fires
        // and an empty list just logs success.
        if (services == null)
        {
            Debug.LogError("No achivement service initialized.");
            return;
        }
        foreach (var service in services)
        {
            service.ResetAchievements();
        }
        Debug.Log("Achievements reset!");
    }

    /// <summary>
    /// completionPercent is passed through unchanged; the log treats it as a percentage.
    /// </summary>
    public static void SetGameProgress(float completionPercent)
    {
        if (services == null) {
            Debug.LogError("No achivement service initialized.");
            return;
        }
        foreach (var service in services) {
            service.SetGameProgress(completionPercent);
        }
        Debug.Log("Setting game progress to: " + completionPercent + "%");
    }
}
