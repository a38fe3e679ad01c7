/*
 * Schedules the report for time 1 on success, or half an hour before the day ends on failure, so
 * the call stays open until then. On failure, a random allocated employee is passed 3 or 4 to
 * GetInjured, since integer Random.Range excludes its maximum. The barn unlocks after the report.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class PSIDE07 : PlatinumSideQuest
{
    public PSIDE07(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback) { }

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();

		float time;
		if (IsSuccessfull)
		{
			time = 1f;
		}
		else
		{
			time = GameManager.State.DayLengthInHours - 0.5f;
		}

		DayManager.ScheduleAction(time, () =>
		{
			if (!IsSuccessfull)
			{
				var employee = AllocatedResources.GetRandomItem() as Employee;

				employee.GetInjured(Random.Range(3, 5));
			}

			ShowReportMessage(() =>
			{
				GameManager.State.Gangs.BarnUnlocked = true;
			}, overrideSuccess: true);
		});
	}
}
