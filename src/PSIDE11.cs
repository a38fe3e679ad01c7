/*
 * On success, no report is shown here; it only picks the merchant tied to this quest and sets a
 * one-game-hour unlock delay. Only failure shows the report directly.
 */
using System;
public class PSIDE11 : PlatinumSideQuest
{
    public PSIDE11(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();

        if(IsSuccessfull)
        {
            merchantIndex = MerchantDatabase.GetMerchantBySideQuest(Id);
            delayBeforeMerchantUnlock = GameUtilities.GameHoursToSeconds(1f);      
        }
        else
        {
            ShowReportMessage();
        }
    }
}
