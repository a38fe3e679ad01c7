/*
 * If no officers arrive, the first MerchantOne found gets DaysClosed set to 3 before the base
 * failure runs. Success gives result 1 when every sent officer has Shooting above zero, otherwise
 * result 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class SIDE14 : SideQuest
{
    public SIDE14(SideQuestData data) : base(data)
    {
    }

    protected override void FailBecauseNoCopsArrived()
    {
        MerchantOne merchantA = GameManager.State.Merchants.Merchants.Find(m => m is MerchantOne) as MerchantOne;
        if (merchantA != null) {
            merchantA.DaysClosed = 3;
        }
        base.FailBecauseNoCopsArrived();
    }

    protected override SideQuestResult GetSuccessResult(List<Employee> cops, List<SideQuestResult> results, out int resultNum)
    {
        if (cops.TrueForAll(cop => cop.Stats[Characteristics.Shooting] > 0)) {
            resultNum = 1;
            return results[0];
        }
        resultNum = 2;
        return results[1];
    }
}
