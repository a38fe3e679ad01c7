/*
 * Builds the interrogation of one gang member: three question packs plus localized texts keyed by
 * the gang id. Success and Fail record the outcome on the member, and CanBeInterrogated then
 * excludes that member.
 */
using System.Collections.Generic;
using UnityEngine;

public class GangInterrogation
{
    GangData gangData;

    public GangInterrogation(GangMember gangMember)
    {
        this.GangMember = gangMember;
        // GangMember must be set first because Gang is read through it.
        this.gangData = GangDatabase.Instance[this.Gang.Id];
        this.InitializeQuestions();
    }

    public Gang Gang { get { return GangMember.Gang; } }

    public GangMember GangMember { get; private set; }

    public Sprite Portrait { get { return GangMember.Portrait; } }

    public string Name { get { return GangMember.Name; } }

    public string AdditionalInfo { get { return TextDatabase.Localize(gangData.Id + "_ADDITIONAL"); } }

    public string Confession { get { return TextDatabase.Localize(gangData.Id + "_CONFESSION"); } }        

    public List<GangInterrogationQuestionPack> QuestionPacks { get; private set; }

    public void Success()
    {
        this.GangMember.InterrogationSuccessful = true;
    }

    public void Fail()
    {
        this.GangMember.InterrogationFailed = true;
    }

    void InitializeQuestions()
    {
        this.QuestionPacks = new List<GangInterrogationQuestionPack>();

        // generate 3 question packs
        for (int i = 1; i <= 3; i++)
        {
            // Packs are numbered 1 to 3 with three questions each, nine in all.
            var questionPack = new GangInterrogationQuestionPack(GangMember, i);
            this.QuestionPacks.Add(questionPack);
        }
    }
}
