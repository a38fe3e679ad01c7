/*
 * A platinum side quest that shows its report at once and always reports success to the finish
 * callback. After the report it unlocks a friend, records the first allocated employee's Id on
 * failure, and opens the friends window while the shift is running.
 */
using System;
using UnityEngine;

public class PSIDE01 : PlatinumSideQuest
{
	public PSIDE01(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback) { }

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();
		ShowReport(() =>
		{
			string friendId = "FRIEND0003";
			GameManager.State.Friends[friendId].Unlocked = true;

			if (!IsSuccessfull)
			{
				GameManager.State.SideQuests.Platinum1CopId = (AllocatedResources[0] as Employee).Id;
			}

			if (!GameManager.State.ShiftFinished)
			{
				BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
			}
		}, overrideSuccess: true);
	}
}
