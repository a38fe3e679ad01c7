using System;
using System.Collections.Generic;

public class SIDE04 : SideQuest
{
    public SIDE04(SideQuestData data) : base(data)
    {
    }

    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        // The injury is applied before the stats are wiped, and both happen before the base fail
        // result is built.
        cops[0].GetInjured(2);
        // Every characteristic except None and Loyalty is set to zero for the first officer only.
        foreach (Characteristics characteristics in Enum.GetValues(typeof(Characteristics))) {
            if (characteristics != Characteristics.None && characteristics != Characteristics.Loyalty) {
                cops[0].Stats[characteristics] = 0;
            }
        }
        return base.GetFailResult(cops);
    }
}
