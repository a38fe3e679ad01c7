/*
 * Achievement service whose unlock, reset and progress calls all return without doing anything.
 */
using System;
using UnityEngine;

public class XBoxOneAchievementService : IAchievementService
{
	void IAchievementService.UnlockAchievement(Achievements achievement)
	{
	}

	void IAchievementService.ResetAchievements()
	{
	}

	void IAchievementService.SetGameProgress(Single completionPercent)
	{
	}
}
