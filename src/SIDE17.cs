/*
 * On failure, kills one random sent officer and shows that officer's surname in bold in the fail
 * text.
 */
using System.Collections.Generic;

public class SIDE17 : SideQuest
{
    /// <summary>
    /// Set only by GetFailResult, and the fail branch of GetResultText reads it, so the fail result
    /// must be computed before the fail text.
    /// </summary>
    private Employee deadCop;

    public SIDE17(SideQuestData data) : base(data)
    {
    }

    protected override SideQuestResult GetFailResult(List<Employee> cops)
    {
        deadCop = cops.GetRandomItem();
        deadCop.Kill();
        return base.GetFailResult(cops);
    }

    protected override string GetResultText(bool success, List<Employee> cops, int resultNum = -1)
    {
        string resultText;
        if (success) {
            resultText = TextDatabase.Localize(Id + "_RESULT" + resultNum, true);
        } else {
            resultText = string.Format(TextDatabase.Localize(this.Id + "_RESULTFAIL", true), "<b>" + deadCop.Surname + "</b>");
        }
        return resultText;
    }
}
