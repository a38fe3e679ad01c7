/*
 * Implements the achievement service with empty members and exposes two static flags, overlay
 * visibility and connection, that only this class can assign.
 */
using UnityEngine;

/// <summary>
/// Service interface to showcase overlay;
/// </summary>
public class GoGConnector : MonoBehaviour, IAchievementService
{
    public static bool OverlayVisible { get; private set; }
    public static bool IsConnected { get; private set; }

    void IAchievementService.UnlockAchievement(Achievements achievement) { }

    void IAchievementService.ResetAchievements() { }

    void IAchievementService.SetGameProgress(float completionPercent) { }
}
