/*
 * Represents one member of a gang, or a fake member identified only by its own gang id, together
 * with the state that arrests, interrogation, torture, court and investigations change. Derived
 * properties combine that state with the owning gang's second-chance flag and with neighbouring
 * members found by list position. That lookup assumes the gang's Members list is ordered by
 * HierarchyIndex. Initialize or InitializeFakeMember sets a member up, and after loading,
 * OnDeserialization must restore the Gang reference and member data, since neither is serialized.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class GangMember
{
    /// <summary>
    /// Per-member static data. It stays null for the boss and for fake members, so InvestigationId
    /// and Gender fall back to other values.
    /// </summary>
    GangMemberData data;

    /// <summary>
    /// Gang id used in place of Gang.Id by fake members.
    /// </summary>
    string fakeId;

    public GangMember()
    {
    }

    //-----------------------------------------------------------------------
    // Serialized
    //-----------------------------------------------------------------------

    // basic

    public int HierarchyIndex { get; set; }

    // state

    public bool IsArrested { get; set;  }

    public bool InterrogationSuccessful { get; set; }

    public bool InterrogationFailed { get; set; }

    /// <summary>
    /// Will and Health both start at 5. Torture counts as successful when Will reaches 0 while
    /// Health is above 0.
    /// </summary>
    public int Will { get; set; }

    public int Health { get; set; }

    // dossier

    public bool DossierBought { get; set; }

    public bool SentToCourt { get; set; }

    /// <summary>
    /// Gang.HaveSecondChance compares this with 1 for the lowest member.
    /// </summary>
    public int NoCopsArrived { get; set; }

    public bool ShouldBeInvestigated { get; set; }

    //-----------------------------------------------------------------------
    // Logic
    //-----------------------------------------------------------------------

    [XmlIgnore]
    public string MedicalDossier
    {
        get
        {
            // Example: gang id X at position 2 reads the keys X_2_MEDICAL1 to X_2_MEDICAL7 and
            // skips empty lines. Fake members get a four-space indent and real members a "--- "
            // prefix.
            const int MAX_LINES = 7;

            var allLines = string.Empty;
            var descId = GangId + "_" + HierarchyIndex + "_MEDICAL";

            for (int i = 1; i <= MAX_LINES; i++)
            {
                var line = TextDatabase.Localize(descId + i);
                if (!string.IsNullOrEmpty(line))
                    allLines += ( this.IsFakeGangMember ? "    " : "--- " ) + line + "\n";
            }

            return allLines;
        }
    }

    [XmlIgnore]
    public bool IsBoss { get { return HierarchyIndex == 5; } }

    [XmlIgnore]
    public bool IsDead { get { return Health <= 0; } }

    [XmlIgnore]
    public bool TortureSucessful { get { return !IsDead && Will == 0;} }

    [XmlIgnore]
    public bool IsCooperating { get { return InterrogationSuccessful || TortureSucessful; } }

    // can schedule any investigation except the first one
    public bool CanScheduleInvestigation { get { return HierarchyIndex != 1; } }

    [XmlIgnore]
    public Sprite DossierImage { get { return GangMemberDatabase.GetDossierImage(GangId, IsFakeGangMember); } }

    [XmlIgnore]
    public Sprite Portrait
    {
        get
        {
            // Fake members always show their tortured portrait.
            if (IsFakeGangMember)
                return this.PortraitTortured;

            return IsBoss ? GangDatabase.GetBossPortrait(this.GangId) : GangMemberDatabase.GetMemberPortrait(this.GangId, HierarchyIndex);
        }
    }

    [XmlIgnore]
    public Sprite PortraitTortured
    {
        get
        {
            if (IsFakeGangMember)
                return GameAssetBundleManager.Load<Sprite>(AssetCategory.SideQuests, GangId + "_TORTURED");

            // Uses Gang.Id directly here rather than GangId.
            return GangMemberDatabase.GetMemberPortraitTortured(this.Gang.Id, HierarchyIndex);
        }
    }    

    [XmlIgnore]
    public Sprite PortraitWillUp
    {
        get { return GangMemberDatabase.GetMemberPortraitTorturedWillUp(this.GangId, HierarchyIndex); }
    }    

    [XmlIgnore]
    public string Name
    {
        get
        {
            if (IsFakeGangMember)
                return TextDatabase.Localize(GangId + "_HereticName");
            
            return IsBoss ? TextDatabase.Localize(GangDatabase.GetBossNameId(GangId)) : TextDatabase.Localize(GangMemberDatabase.GetMemberNameId(GangId, HierarchyIndex));
        }
    }

    [XmlIgnore] 
    public string FirstName
    {
        // Splits on the localized name separator into at most two parts. A name without the
        // separator yields the whole name as FirstName and an empty LastName.
        get { return Name != null ? Name.Split(TextDatabase.GetNameSeperator(), 2)[0] : string.Empty; }
    }

    [XmlIgnore] 
    public string LastName
    {
        get { return Name != null && Name.Split(TextDatabase.GetNameSeperator(), 2).Length >= 2 ? Name.Split(TextDatabase.GetNameSeperator(), 2)[1] : string.Empty; }
    }

    [XmlIgnore] 
    public string InvestigationId { get { return IsBoss ? GangDatabase.Instance[GangId].BossInvestigationId : (data != null ? data.InvestigationId : null); } }

    [XmlIgnore]
    public bool IsUnderInvestigation
    {
        get 
        { 
            // A member without an investigation is never under investigation.
            if (InvestigationId == null)
                return false;
            
            var investigation = GameManager.State.Investigations[InvestigationId];
            return investigation != null && !investigation.CaseIsClosed && !IsArrested;
        }
    }

    [XmlIgnore]
    public GangMember HigherMember
    {
        get
        {
            if (HierarchyIndex == 5)
                return null;
            
            // List position equals HierarchyIndex - 1, so the member above hierarchy 2 is
            // Members[2], which is hierarchy 3.
            var index = this.Gang.Members[this.HierarchyIndex];
            return index;
        }
    }

    [XmlIgnore]
    public GangMember LowerMember
    {
        get
        {
            if (HierarchyIndex == 1)
                return null;
            
            // Example: hierarchy 2 yields Members[0], the lowest member.
            var index = this.Gang.Members[this.HierarchyIndex - 2];
            return index;
        }
    }

    /// <summary>
    /// Once the second chance is used, the lowest member is no longer interactive.
    /// </summary>
    public bool IsInteractive { get { return IsArrested && (HierarchyIndex != 1 || !Gang.UsedSecondChance) && !IsUnderInvestigation; } }

    public bool CanBeInterrogated { get { return IsArrested && !IsDead && !IsCooperating && !InterrogationSuccessful && !InterrogationFailed && !IsBoss; } }

    public bool CanBeTortured { get { return IsArrested && !IsDead && !IsCooperating && !IsBoss; } }

    public bool CanBeInvestigated
    {
        get 
        {
            // A free member can be investigated once the member below cooperates, or once the
            // member below is the lowest and the second chance was used. In both cases no
            // investigation may be open or already started.
            return !IsArrested && LowerMember != null && (LowerMember.IsCooperating || LowerMember.HierarchyIndex == 1 && Gang.UsedSecondChance) && !IsUnderInvestigation && !InvestigationStarted;
        }
    }

    public bool CanBeSentToCourt
    {
        get
        {
            return !IsDead && IsArrested && !IsBoss;
        }
    }

    [XmlIgnore]
    public Gang Gang { get; private set; }

    [XmlIgnore]
    public string GangId 
    { 
        get 
        { 
            return IsFakeGangMember ? fakeId : Gang.Id; 
        } 
    }

    [XmlIgnore]
    public bool InvestigationAdded { get; set; }

    [XmlIgnore]
    public bool InvestigationStarted { get; set; }

    [XmlIgnore]
    public bool IsFakeGangMember { get; private set; }

    /// <summary>
    /// The boss and fake members have no data and report Male.
    /// </summary>
    public GenderTypes Gender { get { return data != null ? data.Gender : GenderTypes.Male; } }

    //-----------------------------------------------------------------------
    // Initialize
    //-----------------------------------------------------------------------

    public void Initialize(Gang gang, int index)
    {
        this.Gang = gang;
        this.HierarchyIndex = index;

        // The boss gets no member data, and its details come from GangDatabase instead.
        if (!IsBoss)
            this.data = GangMemberDatabase.Instance.GetMemberData(gang.Id, index);
        this.Will = 5;
        this.Health = 5;
    }

    public void InitializeFakeMember(string fakeGangId, int index = 1)
    {
        this.fakeId = fakeGangId;
        this.HierarchyIndex = index;
        // Gang stays null for fake members, so GangId, Name, Portrait and MedicalDossier use
        // fakeId instead.
        this.IsFakeGangMember = true;
        this.Will = 5;
        this.Health = 5;
    }

    //-----------------------------------------------------------------------
    // Unload
    //-----------------------------------------------------------------------

    public void OnDeserialization(Gang gang)
    {
        this.Gang = gang;
        // Mirrors Initialize but keeps the loaded HierarchyIndex, Will and Health.
        if (!IsBoss)
            this.data = GangMemberDatabase.Instance.GetMemberData(gang.Id, HierarchyIndex);
    }
}
