/*
 * Picks the success result from the body types of the first two officers, so cops must hold at
 * least two: exactly one Fat gives result 1, both Fat give result 2, and neither Fat gives result
 * 3.
 */
using System.Collections.Generic;

public class SIDE07 : SideQuest
{
    public SIDE07(SideQuestData data) : base(data)
    {
    }

    protected override SideQuestResult GetSuccessResult(List<Employee> cops, List<SideQuestResult> results, out int resultNum)
    {
        if (cops[0].Body == BodyTypes.Fat && cops[1].Body != BodyTypes.Fat ||
            cops[0].Body != BodyTypes.Fat && cops[1].Body == BodyTypes.Fat) {
            resultNum = 1;
            return results[0];
        }
        if (cops[0].Body == BodyTypes.Fat && cops[1].Body == BodyTypes.Fat) {
            resultNum = 2;
            return results[1];
        }
        resultNum = 3;
        return results[2];
    }
}
