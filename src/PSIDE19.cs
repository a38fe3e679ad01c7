/*
 * Succeeds only if the first allocated officer is a young woman; success unlocks the wiretap in
 * the report callback. Failure text and result follow that officer: a man gets RESULT2 and success
 * entry 1, an older woman RESULT4 and entry 3, a young woman RESULT3 and entry 2.
 */
using System;
using System.Collections.Generic;

public class PSIDE19 : PlatinumSideQuest
{
    public PSIDE19(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        ShowReportMessage(() =>
        {
            if (IsSuccessfull)
            {
                GameManager.State.Assaults.WiretapUnlocked = true;
            }
        });
    }

    protected override bool MetSpecialRequirements()
    {
        Employee cop = AllocatedResources[0] as Employee;
        return cop.Gender == GenderTypes.Female && cop.Age == AgeGroups.Young ;
    }

    protected override string GetResultText(bool success, List<Employee> cops, int resultNum = -1)
    {
        string message = null;
        // Success always uses RESULT1, whatever resultNum the base GetSuccessResult picked.
        if (success)
        {
            message = TextDatabase.Localize(Id + "_RESULT1");
        }
        else
        {
            if(cops[0].Gender == GenderTypes.Female)
            {
                if(cops[0].Age == AgeGroups.Young)
                {
                    message = TextDatabase.Localize(Id + "_RESULT3");
                }
                else
                {
                    message = TextDatabase.Localize(Id + "_RESULT4");
                }
            }
            else
            {
                message = TextDatabase.Localize(Id + "_RESULT2");
            }
        }

        return message;
    }

    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        // A young woman lands here only when the base characteristic or item checks fail. The list
        // is indexed from zero, so entries 1 to 3 are the second to fourth results.
        if(cops[0].Gender == GenderTypes.Female)
        {
            if(cops[0].Age == AgeGroups.Young)
                return Data.SuccessResults[2];
            else
                return Data.SuccessResults[3];
        }
        
        return Data.SuccessResults[1];
    }
}
