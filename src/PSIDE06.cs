/*
 * Opens the loot storage at once on success; otherwise schedules it for 20 minutes before the day
 * ends.
 */
using System;
using UnityEngine;

public class PSIDE06 : PlatinumSideQuest
{
    public PSIDE06(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback) { }

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();

		if (IsSuccessfull)
		{
			OpenLootStorage();
		}
		else
		{
			// With a 10-hour day, this comes to about 9.67.
			float time = GameManager.State.DayLengthInHours - 20 / 60f;

			DayManager.ScheduleAction(time, () =>
			{
				OpenLootStorage();
			});
		}
	}
}
