/*
 * Defines one interrogation question, whose texts come from localization keys. It also defines a
 * pack of three questions, built either for a specific member or as a tie set in which every
 * answer counts as right.
 */
using System.Collections.Generic;

public class GangInterrogationQuestion
{
    string memberId;
    int packIndex;
    int index;
    bool tie;

    public GangInterrogationQuestion(string memberId, int packIndex, int index, bool tie)
    {
        this.memberId = memberId;
        this.packIndex = packIndex;
        this.index = index;
        this.tie = tie;
    }

    /// <summary>
    /// The first question of each member pack is the right one, and every tie question is right.
    /// </summary>
    public bool IsRight { get { return index == 1 || tie; } }

    /// <summary>
    /// Example: member id WOODSMEN_2, pack 1 and index 3 give the key WOODSMEN_2_QUESTION1_3.
    /// </summary>
    public string Question { get { return TextDatabase.Localize(memberId + "_QUESTION" + packIndex + "_" + index); } }

    public string Answer { get { return TextDatabase.Localize(memberId + "_ANSWER" + packIndex + "_" + index); } }

    public bool IsUsed { get; set; }
}

public class GangInterrogationQuestionPack : List<GangInterrogationQuestion>
{
    public GangInterrogationQuestionPack(GangMember member, int packIndex)
    {
        for (int i = 1; i <= 3; i++)
        {
            var memberId = member.Gang.Id + "_" + member.HierarchyIndex;
            var question = new GangInterrogationQuestion(memberId, packIndex, i, false);
            base.Add(question);
        }

        // Questions are created in index order, so before RandomizeThis the right one sits first.
        this.RandomizeThis();
    }

    public GangInterrogationQuestionPack(int packIndex)
    {
        for (int i = 1; i <= 3; i++)
        {
            // Tie packs always use the member id TIE_1.
            var memberId = "TIE_" + 1;
            var question = new GangInterrogationQuestion(memberId, packIndex, i, true);
            base.Add(question);
        }

        this.RandomizeThis();
    }
}
