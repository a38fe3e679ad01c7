/*
 * On failure, formats the fail text with the first name of the first officer whose Shooting is
 * zero or less; success uses the base text.
 */
using System;

public class SIDE03 : SideQuest
{
    public SIDE03(SideQuestData data) : base(data)
    {
    }

    protected override string GetResultText(bool success, System.Collections.Generic.List<Employee> cops, Int32 resultNum = -1)
    {
        if (!success) {
            string name = cops.Find(cop => cop.Stats.Shooting <= 0).FirstName;
            return string.Format(TextDatabase.Localize(Id + "_RESULTFAIL", true), name);
        }
        return base.GetResultText(success, cops, resultNum);
    }
}
