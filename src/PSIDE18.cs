/*
 * On success, the report callback unlocks friend FRIEND0008 and shows the friends window unless
 * the shift has ended.
 */
using System;
using System.Collections.Generic;

public class PSIDE18 : PlatinumSideQuest
{
    public PSIDE18(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        ShowReportMessage(() =>
        {
            if (IsSuccessfull)
            {
                string friendId = "FRIEND0008";
                GameManager.State.Friends[friendId].Unlocked = true;

                if (!GameManager.State.ShiftFinished)
                {
                    BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
                }
            }
        });
    }

    protected override SideQuestResult GetSuccessResult(List<Employee> cops, List<SideQuestResult> results, out int resultNum)
    {
        // Only the first officer matters. With pepper spray the first success entry and number 1
        // are used, otherwise the second entry and number 2; the number selects the matching
        // _RESULT text.
        if(cops[0].Items.Contains(TacticsItems.PepperSpray))
        {
            resultNum = 1;
            return results[0];
        }
        else
        {
            resultNum = 2;
            return results[1];
        }
    }
}
