/*
 * A dispatch window for tactics assignments that needs no setup. For one specific assignment id,
 * it refuses dispatch while any assigned employee is disloyal. It then shows each disloyal
 * employee's gender-specific refusal message in turn, each one opened from the previous message's
 * close callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TacticsDispatchWindow : DispatchWindowSingletone<TacticsDispatchWindow>
{
    protected override void OnInitialize(Assignment assignment)
    {
    }

    protected override bool ShouldBeSent()
    {
        if (Assignment.Id != "TACTICS0006")
        {
            return true;
        }

        var disloyals = new List<Employee>();
        foreach (var resource in Resources)
        {
            var employee = resource as Employee;
            if (employee != null && !employee.Stats.IsLoyal)
            {
                disloyals.Add(employee);
            }
        }

        if (disloyals.Count > 0)
        {
            ShowMessage(disloyals, 0);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Recursion stops once the index passes the last employee. With two disloyal employees,
    /// messages show for index 0 and then 1, and the call with index 2 returns.
    /// </summary>
    private void ShowMessage(List<Employee> disloyals, int index)
    {
        if (index >= disloyals.Count)
        {
            return;
        }

        var employee = disloyals[index];
        var message = employee.Gender == GenderTypes.Female ? "MorgueMissionRefuseFemale" : "MorgueMissionRefuseMale";
        BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(disloyals[index], TextDatabase.Localize(message), true,
            () => ShowMessage(disloyals, index + 1));
    }
}
