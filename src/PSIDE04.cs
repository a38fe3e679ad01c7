/*
 * A platinum side quest whose report message always reports success and unlocks a friend. On
 * failure, the first allocated employee is asked to confirm a claim of 900 before the friends
 * window appears.
 */
using System;
using UnityEngine;

public class PSIDE04 : PlatinumSideQuest
{
    public PSIDE04(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback) { }

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();
		ShowReportMessage(() =>
		{
			string friendId = "FRIEND0004";
			GameManager.State.Friends[friendId].Unlocked = true;

			if (!IsSuccessfull)
			{
				var cop = AllocatedResources[0] as Employee;

				string question = TextDatabase.Localize("PSide04ClaimMoney");
				BaseWindowSingleton<EmployeeConfirmationWindow>.Instance.Show(
					cop, question, 900, false, (bool accept) =>
					{
						if (accept)
						{
							GameManager.State.Jack.SpendMoney(900);
						}
						else
						{
							cop.Stats.MakeDisloyalForever();
						}

						if (!GameManager.State.ShiftFinished)
						{
							BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
						}
					});
			}
			else if (!GameManager.State.ShiftFinished)
			{
				BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
			}
		}, overrideSuccess: true);
	}
}
