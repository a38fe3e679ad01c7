/*
 * Only sends one analytics launch event from Start, when the macOS player is a Mac App Store
 * build; its achievement service members all do nothing.
 */
using UnityEngine;

/// <summary>
/// Tracks MacAppStore specific events.
/// </summary>
public class AppleConnector : MonoBehaviour, IAchievementService
{
    void Start()
    {
        if (Application.platform == RuntimePlatform.OSXPlayer
            && BuildInfo.Instance.MacAppStore)
        {
            MyAnalytics.CustomEvent("MacAppStore_Launch");
        }
    }

    void IAchievementService.ResetAchievements()
    {
    }

    void IAchievementService.UnlockAchievement(Achievements achievement)
    {
    }

    void IAchievementService.SetGameProgress(float completionPercent)
    {
    }
}
