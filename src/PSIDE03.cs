/*
 * A platinum side quest that unlocks the merchant tied to its Id: at once on success, or on
 * failure after the countdown in PlatinumSideQuest.OnUpdate.
 */
using System;
using UnityEngine;

public class PSIDE03 : PlatinumSideQuest
{
    public PSIDE03(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback) { }

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();

		merchantIndex = MerchantDatabase.GetMerchantBySideQuest(Id);

		if (IsSuccessfull)
		{
			UnlockMerchant(merchantIndex);
		}
		else
		{
			// The call stays open until this countdown ends.
			delayBeforeMerchantUnlock = 10f;
		}
	}
}
