/*
 * Side quest whose loot and success result follow the first officer's Strength, and whose failure
 * injures that officer by 1 or 2 before the base fail result.
 */
using System.Collections.Generic;

public class SIDE15 : SideQuest
{
    public SIDE15(SideQuestData data) : base(data)
    {
    }

    public override List<string> Loot
    {
        get
        {
            // Strength 3 yields all base loot, 2 the first two entries, and anything else only the
            // first.
            Employee employee = this.AllocatedResources[0] as Employee;
            if (employee.Stats[Characteristics.Strength] == 3) {
                return base.Loot;
            }
            if (employee.Stats[Characteristics.Strength] == 2) {
                return new List<string> {
                    base.Loot[0],
                    base.Loot[1]
                };
            }
            return new List<string> { base.Loot[0] };
        }
    }

    /// <summary>
    /// Strength 3 and 2 map to results 1 and 2; every other value, including 0 and 1, maps to 3.
    /// </summary>
    protected override SideQuestResult GetSuccessResult(List<Employee> cops, List<SideQuestResult> results, out int resultNum)
    {
        if (cops[0].Stats[Characteristics.Strength] == 3) {
            resultNum = 1;
            return results[0];
        }
        if (cops[0].Stats[Characteristics.Strength] == 2) {
            resultNum = 2;
            return results[1];
        }
        resultNum = 3;
        return results[2];
    }

    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        cops[0].GetInjured(UnityEngine.Random.Range(1, 3));
        return base.GetFailResult(cops);
    }
}
