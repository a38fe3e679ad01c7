/*
 * A platinum side quest that shows its report at once and always reports success. It then unlocks
 * a friend and shows the friends window unless the shift has finished.
 */
using System;
using UnityEngine;

public class PSIDE02 : PlatinumSideQuest
{
    public PSIDE02(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback) {}

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();
		ShowReport(() =>
		{
			string friendId = "FRIEND0002";
			GameManager.State.Friends[friendId].Unlocked = true;

			if (!GameManager.State.ShiftFinished)
			{
				BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
			}
		}, overrideSuccess: true);
	}
}
