/*
 * On failure, the first allocated officer is injured by Random.Range(1, 3), which for integers
 * gives 1 or 2, before the report is shown. On success, the report callback unlocks friend
 * FRIEND0007 and opens the friends window unless the shift has finished.
 */
using System;
using UnityEngine;

public class PSIDE15 : PlatinumSideQuest
{
    public PSIDE15(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();

        if(!IsSuccessfull)
        {
            Employee employee = AllocatedResources[0] as Employee;
            employee.GetInjured(UnityEngine.Random.Range(1, 3));
        }
            

        ShowReportMessage(() =>
        {
            if(IsSuccessfull)
            {
                string friendId = "FRIEND0007";
                GameManager.State.Friends[friendId].Unlocked = true;

                if (!GameManager.State.ShiftFinished)
                {
                    BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
                }
            }           
        });
    }
}
