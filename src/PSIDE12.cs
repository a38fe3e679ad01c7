/*
 * Whatever the result, the merchant for this quest is set to unlock after a random two to three
 * game hours. When it unlocks, the first allocated officer is forced to leave, but only if the
 * quest succeeded.
 */
using UnityEngine;
using System;

public class PSIDE12 : PlatinumSideQuest
{
    public PSIDE12(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();

        merchantIndex = MerchantDatabase.GetMerchantBySideQuest(Id);
        delayBeforeMerchantUnlock = GameUtilities.GameHoursToSeconds(UnityEngine.Random.Range(2f, 3f));
    }

    protected override void OnMerchantUnlocked()
    {
        if (IsSuccessfull)
        {
            Employee employee = AllocatedResources[0] as Employee;
            LeavingEmployees.Add(employee);

            GameManager.State.Employees.LeaveForce(employee);
        }
            
    }
}
