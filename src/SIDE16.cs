/*
 * On failure, injures the first officer by 3 or 4 and schedules an action at hour DayLengthInHours
 * that zeros its Intelligence and Negotiation.
 */
using System;
using System.Collections.Generic;

public class SIDE16 : SideQuest
{
    public SIDE16(SideQuestData data) : base(data)
    {
    }

    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        Employee employee = cops[0];
        employee.GetInjured(UnityEngine.Random.Range(3, 5));
        // The closure captures employee, so the stat loss hits the same officer later.
        DayManager.ScheduleAction(GameManager.State.DayLengthInHours, delegate () {
            employee.Stats[Characteristics.Intelligence] = 0;
            employee.Stats[Characteristics.Negotiation] = 0;
        });
        return base.GetFailResult(cops);
    }
}
