/*
 * Models one gang as a five-member hierarchy, list position 0 the lowest member and position 4 the
 * boss, and drives its course day by day. Initialize builds the members and binds the static
 * GangData, and after loading, OnDeserialization must rebind that data and each member's
 * back-reference. StartTheDay schedules investigations for members that qualify and, three days
 * after the boss's arrest, calls Close and shows the money reward. Investigation results arrive
 * through OnInvestigationSuccessful and OnInvestigationFailed, and Close honours a single second
 * chance. A closed gang that was not eliminated can later strike a working cop through
 * TakeRevenge.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class Gang
{
    /// <summary>
    /// Static gang data looked up by Id. It is excluded from serialization, so it stays null until
    /// Initialize or OnDeserialization sets it.
    /// </summary>
    [NonSerialized]
    GangData data;

    public Gang()
    {
        // Members starts empty so that Initialize or a deserializer can fill it.
        Members = new List<GangMember>();
    }

    //-----------------------------------------------------------------------
    // Serialized
    //-----------------------------------------------------------------------

    // Info

    public string Id { get; set; }

    /// Members

    public List<GangMember> Members { get; set; }

    // Investigation
    public bool IsBeingInvestigated { get; set; }

    /// State
    
    public bool IsClosed { get; set; }

    /// <summary>
    /// Once this is true, HaveSecondChance is false and GangOnPause depends on whether the second
    /// member is arrested. The lowest member also stops being interactive, but it can still open
    /// the next investigation.
    /// </summary>
    public bool UsedSecondChance { get; set;  }

    /// <summary>
    /// Game day on which the boss was arrested. StartTheDay pays the reward when the current day
    /// equals this plus 3.
    /// </summary>
    public int DayGangDestroyed { get; set; }

    /// <summary>
    /// Set only after the revenge window is dismissed, which keeps ShouldTakeRevenge true until
    /// then.
    /// </summary>
    public bool TakenRevenge { get; set; }

    //-----------------------------------------------------------------------
    // Logic
    //-----------------------------------------------------------------------

    [XmlIgnore]
    public string Name { get { return TextDatabase.Localize(Id + "_NAME"); } }

    [XmlIgnore]
    public Sprite Logo { get { return GangDatabase.GetGangLogo(Id); } }

    [XmlIgnore]
    public string BossName { get { return TextDatabase.Localize(GangDatabase.GetBossNameId(Id)); } }

    [XmlIgnore]
    public Sprite BossPortrait { get { return GangDatabase.GetBossPortrait(Id); } }

    [XmlIgnore]
    public string BossInvestigationId { get { return data.BossInvestigationId; } }

    /// <summary>
    /// Index Count - 2 is the member just below the boss (position 3 of five), and that member's
    /// cooperation opens the boss investigation.
    /// </summary>
    [XmlIgnore]
    public bool CanBossBeInvestigated { get { return Members[Members.Count - 2].IsCooperating; } }

    /// <summary>
    /// True while the chance is unused, the lowest member (position 0) has not cooperated, and that
    /// member is dead, sent to court, has NoCopsArrived equal to 1, or was never arrested. While it
    /// is true, Close leaves the gang open.
    /// </summary>
    [XmlIgnore]
    public bool HaveSecondChance { get { return !UsedSecondChance && !Members[0].IsCooperating && (Members[0].IsDead || Members[0].SentToCourt || Members[0].NoCopsArrived == 1 || !Members[0].IsArrested); } }

    /// <summary>
    /// The gang pauses while the boss is arrested and waiting for the reward day, or after the
    /// second chance has been used while the second member is still free.
    /// </summary>
    [XmlIgnore]
    public bool GangOnPause { get { return Members[4].IsArrested || (!Members[1].IsArrested && UsedSecondChance); } }

    [XmlIgnore]
    public bool IsActive { get { return !IsClosed && !GangOnPause && IsBeingInvestigated; } }

    /// <summary>
    /// A failed gang, meaning one closed without the boss arrested, that has not yet struck back.
    /// </summary>
    [XmlIgnore]
    public bool ShouldTakeRevenge { get { return IsClosed && !IsEliminated && !TakenRevenge; } }

    [XmlIgnore]
    public int MoneyReward { get { return data.MoneyReward; } }

    public int NumInformers
    {
        get
        {
            // Counts every arrested member, boss included.
            int count = 0;
            for (int i = 0; i < Members.Count; i++)
            {
                if (Members[i].IsArrested)
                    count++;
            }
            return count;
        }
    }

    public int NumAllMembers
    {
        get
        {
            // Sums the positions 1..Count rather than counting members, so five members give
            // 1+2+3+4+5 = 15.
            int totalMembersNum = 0;
            for (int i = 0; i < Members.Count; i++)
            {
                totalMembersNum += i + 1;
            }
            return totalMembersNum;
        }
    }

    /// <summary>
    /// Closed gangs split into failed and eliminated according to whether the boss, at position 4,
    /// was arrested.
    /// </summary>
    public bool IsFailed { get { return IsClosed && !Members[4].IsArrested; } }

    public bool IsEliminated { get { return IsClosed && Members[4].IsArrested; } }

    //-----------------------------------------------------------------------
    // Initialize
    //-----------------------------------------------------------------------

    public void Initialize(string id)
    {
        Id = id;
        data = GangDatabase.Instance[id];

        // create the members of the gang (inside out, bottom up)
        for (int i = 1; i <= 5; i++)
        {
            var member = new GangMember();
            // Hierarchy 1..5 is added in order, so list position equals HierarchyIndex - 1.
            // HigherMember, LowerMember and the fixed indexes 0, 1 and 4 used here all rely on
            // this.
            member.HierarchyIndex = i;
            member.Initialize(this, i);
            Members.Add(member);
        }
    }

    //-----------------------------------------------------------------------
    // on day start
    //-----------------------------------------------------------------------

    public void StartTheDay()
    {
        // Closed gangs schedule nothing and do not reach the reward check.
        if (IsClosed)
            return;

        // add investigations
        foreach (var member in Members)
        {
            // All three must hold: the member is free and has a qualifying lower member, it is
            // flagged for investigation, and it is not the lowest member.
            if (member.CanBeInvestigated && member.ShouldBeInvestigated && member.CanScheduleInvestigation)
                AddInvestigationAssignment(member);
        }

        // check for the victory
        if (Members[4].IsArrested && GameManager.State.Day == this.DayGangDestroyed + 3)
        {
            // show prize
            this.Close();
            // Example: the boss is arrested on day 10 and the reward is shown on day 13. The exact
            // equality limits this branch to that one day.
            DayManager.ScheduleAction(0, () =>
            {
                BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(TextDatabase.Localize("GangRewardTitle"), string.Empty, TextDatabase.Localize("GangRewardMessage"),
                    AssetCategory.Gangs, this.Id + "_Money", MoneyReward, string.Empty,
                    () => {
                        // The money is added only when the player confirms the window.
                        GameManager.State.Jack.EarnMoney(MoneyReward);
                    });
            });

            // Counted immediately, not when the reward is accepted.
            GameManager.State.DayStats.GangsDestroyed++;
        }
    }

    public Assignment AddInvestigationAssignment(GangMember member)
    {
        var investigationData = InvestigationDatabase.Instance[member.InvestigationId];
        // Stays true until an arrival succeeds, so StartTheDay retries a failed attempt on a later
        // day.
        member.ShouldBeInvestigated = true;

        var call = new InvestigationAssignment(investigationData, (successfullyArrived) =>
        {
            member.InvestigationAdded = false;
            member.InvestigationStarted = successfullyArrived;
            // A successful arrival sets InvestigationStarted, which stops CanBeInvestigated from
            // scheduling the investigation again. A failed arrival leaves the member flagged for a
            // retry.
            member.ShouldBeInvestigated = successfullyArrived ? false : true;
        });

        // The assignment is added through DayManager.ScheduleAction with a delay of 0, and the
        // same object is returned to the caller.
        DayManager.ScheduleAction(0, () =>
        {
            DayManager.Instance.AddAssignmentInstanly(call);
        });

        return call;
    }

    //-----------------------------------------------------------------------
    // unload
    //-----------------------------------------------------------------------

    public void OnDeserialization()
    {
        // data is not serialized, so it must be rebound from the database before
        // BossInvestigationId or MoneyReward is read.
        data = GangDatabase.Instance[Id];
        for (int i = 0; i < this.Members.Count; i++)
        {
            // Restores each member's Gang reference and member data, which are not serialized
            // either.
            Members[i].OnDeserialization(this);
        }
    }

    //-----------------------------------------------------------------------
    // investigation reaction
    //-----------------------------------------------------------------------

    public GangMember GetInvestigationMember(string investigationId)
    {
        // Linear search in which the first match wins. Returns null when no member has that
        // investigation.
        for (int i = 0; i < this.Members.Count; i++)
        {
            var member = Members[i];
            if (member.InvestigationId == investigationId)
                return member;
        }

        return null;
    }

    public void OnInvestigationSuccessful(Investigation investigation)
    {
        foreach (var member in Members)
        {
            // Only the first member with this investigation is arrested, and an unmatched id
            // changes nothing.
            if (member.InvestigationId == investigation.Id)
            {
                member.IsArrested = true;
                break;
            }
        }
    }

    public void OnInvestigationFailed(Investigation investigation)
    {
        // Closes the gang directly, which skips Close's second-chance check and the failing of the
        // current gang investigation.
        this.IsClosed = true;
    }

    //-----------------------------------------------------------------------
    // revenge
    //-----------------------------------------------------------------------

    public void TakeRevenge(List<Employee> cops)
    {
        // find a cop
        Employee cop = null;
        // Only these two ids pick a cop. For any other gang, cop stays null and nothing happens.
        if (Id == "WOODSMEN")
        {
            // WOODSMEN target a living female cop who is working today.
            cop = cops.FindAll((c) => { return c.Gender == GenderTypes.Female && !c.IsDead && c.IsWorkingToday; }).GetRandomItem();
        }
        else if (Id == "SPINACHBERSERKS")
        {
            // SPINACHBERSERKS strike on about 10% of calls and choose any living cop who is
            // working today.
            if (UnityEngine.Random.value < 0.1f)
                cop = cops.FindAll((c) => { return !c.IsDead && c.IsWorkingToday; }).GetRandomItem();
        }

        // revenge
        if (cop != null && ShouldTakeRevenge)
        {
            // Revenge needs a chosen cop and ShouldTakeRevenge, so eliminated gangs and gangs that
            // have already struck do nothing.
            string title = TextDatabase.Localize(Id + "_RevengeTitle");
            string message = TextDatabase.Localize(Id + "_RevengeText");

            BaseWindowSingleton<EmployeeDiedOrInjuredWindow>.Instance.Show(title, message, AssetCategory.Gangs, Id + "_Revenge", cop, null, () =>
            {
                // The cop is removed and TakenRevenge is set only when the window closes.
                GameManager.State.Employees.MakeDisappear(cop.Id);
                this.TakenRevenge = true;
            });
        }
    }

    //-----------------------------------------------------------------------
    // state
    //-----------------------------------------------------------------------

    public void Close()
    {
        // Calling Close on a closed gang does nothing.
        if (IsClosed)
            return;

        // While the second chance is available, the gang stays open and only the special missions
        // are checked again.
        if (HaveSecondChance)
        {
            GameManager.State.InYourFaceMissions.CheckSpecialConditions();
            return;
        }

        IsClosed = true;

        // close current investigation
        Investigation gangInvestigation = GameManager.State.Investigations.GetCurrentGangInvestigation(this);

        // Any running gang investigation is failed so that it does not outlive the gang.
        if (gangInvestigation != null)
            gangInvestigation.FailBecauseOfGangClosed();
    }
}
