using System.Collections.Generic;

public class SIDE13 : SideQuest
{
    /// <summary>
    /// Side quest whose granted tactics items and success result follow the first officer's
    /// Intelligence: 3 gives a Taser with three cartridges, 2 a stun grenade, 1 a baton, and any
    /// other value the base items.
    /// </summary>
    public SIDE13(SideQuestData data) : base(data)
    {
    }

    public override List<TacticsItems> Items
    {
        // A new list is built on each read, so changes to the returned list are not kept.
        get {
            Employee employee = AllocatedResources[0] as Employee;
            if (employee.Stats[Characteristics.Intelligence] == 3) {
                return new List<TacticsItems> {
                    TacticsItems.Taser,
                    TacticsItems.TaserCartridge,
                    TacticsItems.TaserCartridge,
                    TacticsItems.TaserCartridge
                };
            }
            if (employee.Stats[Characteristics.Intelligence] == 2) {
                return new List<TacticsItems> { TacticsItems.StunGrenade };
            }
            if (employee.Stats[Characteristics.Intelligence] == 1) {
                return new List<TacticsItems> { TacticsItems.Baton };
            }
            return base.Items;
        }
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
        if (cops[0].Stats[Characteristics.Intelligence] == 1) {
            resultNum = 3;
            return results[2];
        }
        // Any other Intelligence value, such as 0, falls back to result 1, the same as
        // Intelligence 3.
        resultNum = 1;
        return results[0];
    }
}
