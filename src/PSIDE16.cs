/*
 * Needs the first officer to have strength above zero or to carry a baton. GetSuccessResult picks
 * result 1 for both, result 2 for the baton only, and result 3 otherwise, which under
 * MetSpecialRequirements means strength without a baton. After success, a baton-only officer loses
 * the baton and a strength-only officer takes an injury of 1 or 2. Friend FRIEND0009 unlocks in
 * the report callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PSIDE16 : PlatinumSideQuest
{
    private readonly TacticsItems needItem = TacticsItems.Baton;
    private readonly Characteristics needCharacteristic = Characteristics.Strength;

    public PSIDE16(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        if(IsSuccessfull)
        {
            Employee employee = AllocatedResources[0] as Employee;
            // Example: strength 0 with a baton loses the baton; strength 3 without one is injured;
            // strength 3 with a baton is left alone.
            if(employee.Stats[needCharacteristic] <= 0 && employee.Items.Contains(needItem))
            {
                employee.Items.Remove(needItem);
            }
            else if(employee.Stats[needCharacteristic] > 0 && !employee.Items.Contains(needItem))
            {
                employee.GetInjured(UnityEngine.Random.Range(1, 3));
            }
        }
        ShowReportMessage(() =>
        {
            if (IsSuccessfull)
            {
                string friendId = "FRIEND0009";
                GameManager.State.Friends[friendId].Unlocked = true;

                if (!GameManager.State.ShiftFinished)
                {
                    BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
                }
            }
        });
    }

    protected override bool MetSpecialRequirements()
    {
        Employee employee = AllocatedResources[0] as Employee;

        return employee.Stats[needCharacteristic] > 0 || employee.Items.Contains(needItem);
    }

    protected override SideQuestResult GetSuccessResult(List<Employee> cops, List<SideQuestResult> results, out int resultNum)
    {
        // Only the first cop is checked, the same cop MetSpecialRequirements looks at.
        if (cops[0].Stats[needCharacteristic] > 0 && cops[0].Items.Contains(needItem))
        {
            resultNum = 1;
            return results[0];
        }
        else if (cops[0].Items.Contains(needItem))
        {
            resultNum = 2;
            return results[1];
        }
        else
        {
            resultNum = 3;
            return results[2];
        }
    }
}
