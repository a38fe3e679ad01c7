/*
 * Offers all cops a day off. OnEndTheDay then acts on every end of day once the only recorded
 * choice is an acceptance and the mission is done. It sets each employee who is neither dead nor
 * fired to full energy and stops them from getting tired. Both Accept and Refuse end the mission
 * immediately, so a refusal never triggers the effect.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Get on day 17
/// Get 1 day off - fully rested for all cops.
/// Reject: no other bonuses
/// </summary>
public class InYourFaceMission29 : InYourFaceBase
{

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count == 0)
        {
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            ShowConfirmationWindow(1, () =>
            {
                callback(true);
            });
        }
    }

    /// <summary>
    /// Goes through the whole employee collection by index, not just the current shift, and skips
    /// the dead and the fired.
    /// </summary>
    private List<Employee> GetCopsForIYF()
    {
        List<Employee> list = new List<Employee>();
        EmployeeCollection employees = GameManager.State.Employees;
        for (int k = 0; k < employees.Count; k++)
        {
            Employee employee = employees[k];
            if (!employee.IsDead && !employee.IsFired)
            {
                list.Add(employee);
            }
        }
        return list;
    }

    public override void OnEndTheDay()
    {
        // Choices[0] being true means the single recorded choice was an acceptance.
        if (Choices.Count == 1 && Choices[0] && IsDone) {
            var cops = GetCopsForIYF();
            for (int i = 0; i < cops.Count; i++)
            {
                // Energy is reset to the configured maximum and CanGetTired is turned off, so the
                // effect is applied again at every later end of day.
                cops[i].Stats.Energy = GameParametersDatabase.Instance.EmployeeMaxEnergy;
                cops[i].CanGetTired = false;
            }
        }
    }

    public override void Accept()
    {
        base.Accept();
        IsDone = true;
    }

    public override void Refuse()
    {
        base.Refuse();
        IsDone = true;
    }

}
