/*
 * On failure, stores in Name the full name of a random other current-shift officer, injures the
 * first assigned officer, then returns the base fail result.
 */
using System.Collections.Generic;

public class SIDE05 : SideQuest
{
    public SIDE05(SideQuestData data) : base(data)
    {
    }

    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        Name = GetCurrentShiftCops().FindAll(cop => cop != cops[0]).GetRandomItem().FullName;
        cops[0].GetInjured(UnityEngine.Random.Range(1, 2));
        return base.GetFailResult(cops);
    }
}
