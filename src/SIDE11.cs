/*
 * Side quest whose duration, loot and success result follow the first officer's Intelligence: 3
 * gives all loot and 3 game hours, 2 gives two loot entries and 6 hours, and any other value gives
 * one entry and lasts until the shift ends. The remaining shift time is captured when officers
 * reach the location, so ExecutionDuration for low Intelligence depends on that call having run. A
 * failure makes the first officer leave the force.
 */
using System.Collections.Generic;

public class SIDE11 : SideQuest
{
    /// <summary>
    /// Zero until OnOfficersArrivedAtLocation sets it.
    /// </summary>
    private float secondsUntilTheEndOfShift;

    protected override float ExecutionDuration
    {
        get {
            Employee employee = AllocatedResources[0] as Employee;
            if (employee.Stats[Characteristics.Intelligence] == 3) {
                return GameUtilities.GameHoursToSeconds(3f);
            }
            if (employee.Stats[Characteristics.Intelligence] == 2) {
                return GameUtilities.GameHoursToSeconds(6f);
            }
            return this.secondsUntilTheEndOfShift;
        }
    }

    public override List<string> Loot
    {
        get
        {
            Employee employee = AllocatedResources[0] as Employee;
            if (employee.Stats[Characteristics.Intelligence] == 3) {
                return base.Loot;
            }
            if (employee.Stats[Characteristics.Intelligence] == 2) {
                // base.Loot must hold at least two entries for this branch and one for the
                // fallback.
                return new List<string> {
                    base.Loot[0],
                    base.Loot[1]
                };
            }
            return new List<string> { base.Loot[0] };
        }
    }

    public SIDE11(SideQuestData data) : base(data)
    {
    }

    protected override void OnOfficersArrivedAtLocation()
    {
        // For example, a 20-hour day with 14 hours passed stores 6 game hours converted to
        // seconds.
        this.secondsUntilTheEndOfShift = GameUtilities.GameHoursToSeconds(GameManager.State.DayLengthInHours - GameManager.State.HoursPassed);
        base.OnOfficersArrivedAtLocation();
    }

    protected override SideQuestResult GetSuccessResult(List<Employee> cops, List<SideQuestResult> results, out int resultNum)
    {
        if (cops[0].Stats[Characteristics.Intelligence] == 3) {
            resultNum = 1;
            return results[0];
        }
        if (cops[0].Stats[Characteristics.Intelligence] == 2) {
            resultNum = 2;
            return results[1];
        }
        resultNum = 3;
        return results[2];
    }

    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        GameManager.State.Employees.LeaveForce(cops[0]);
        return base.GetFailResult(cops);
    }
}
