/*
 * Side quest built around the Shocker held by the first allocated officer. On arrival a success
 * takes the Shocker away, while a failure takes it and injures the officer by 1 or 2, but only if
 * it was carried.
 */
using UnityEngine;
using System.Collections.Generic;

public class SIDE10 : SideQuest
{
    private readonly TacticsItems needItem = TacticsItems.Shocker;

    public SIDE10(SideQuestData data) : base(data)
    {
    }

    protected override void OnOfficersArrived()
    {
        base.OnOfficersArrived();
        Employee employee = AllocatedResources[0] as Employee;
        if (IsSuccessfull) {
            employee.Items.Remove(needItem);
        }
        if (!IsSuccessfull && employee.Items.Contains(needItem)) {
            employee.Items.Remove(needItem);
            employee.GetInjured(Random.Range(1, 3));
        }
    }

    /// <summary>
    /// A failure with the Shocker still in the first officer's items shows the RESULT2 text instead
    /// of the fail text.
    /// </summary>
    protected override string GetResultText(bool success, List<Employee> cops, int resultNum = -1)
    {
        string resultText;
        if (success) {
            resultText = TextDatabase.Localize(Id + "_RESULT" + resultNum, true);
        } else if (cops[0].Items.Contains(needItem)) {
            resultText = TextDatabase.Localize(Id + "_RESULT2", true);
        } else {
            resultText = TextDatabase.Localize(this.Id + "_RESULTFAIL", true);
        }
        return resultText;
    }

    /// <summary>
    /// A failure while the Shocker is still carried returns SuccessResults[1] instead of the base
    /// fail result.
    /// </summary>
    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        if (cops[0].Items.Contains(needItem)) {
            return Data.SuccessResults[1];
        }
        return base.GetFailResult(cops);
    }
}
