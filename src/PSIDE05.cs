/*
 * A platinum side quest that always receives its reward and always reports success. After the
 * report message, the judge is befriended.
 */
using System;
using UnityEngine;

public class PSIDE05 : PlatinumSideQuest
{
	public PSIDE05(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback) { }

	public override bool ShouldReceiveReward()
	{
		return true;
	}

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();
		ShowReportMessage(() =>
		{
			GameManager.State.Investigations.MakeFriendsWithJudge();
		}, overrideSuccess: true);
	}
}
