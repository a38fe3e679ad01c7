/*
 * Serializable set of tutorial flags, one for each tutorial or first-time event, read and set
 * elsewhere; for example, TacticsState.BuyClue checks TacticsCluesTutorialEnded. Every flag starts
 * false, and ResetTutorials sets all of them back to false.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class TutorialSettings
{
    /// <summary>
    /// Leaves every flag false, the same state that ResetTutorials produces.
    /// </summary>
    public TutorialSettings()
    {
    }

    public bool FirstPinTutorial { get; set; }

    public bool BlackJackShown { get; set; }

    /// <summary>
    /// While this is false, buying a tactics clue also removes its loot from
    /// TacticsState.CluesTutorialLoot.
    /// </summary>
    public bool TacticsCluesTutorialEnded { get; set; }

    public bool CrimePinTutorial { get; set; }

    public bool CIPTutorial { get; set; }

    public bool TextQuestTutorial { get; set; }

    public bool DayZeroAssault { get; set; }

    public bool TacticsPinTutorial { get; set; }

    public bool InvestigationPinTutorial { get; set; }

    public bool SideQuestPinTutorial { get; set; }

    public bool PlatinumPinTutorial { get; set; }

    public bool CopUpgradeTutorial { get; set; }

    public bool TabsTutorial { get; set; }

    public bool ShiftEndTutorial { get; set; }

    public bool InvestigationScreenTutorial { get; set; }

    public bool InvestigationMorningTutorial { get; set; }

    public bool InterrogationFailTutorial { get; set; }

    public bool LoyaltyTutorial { get; set; }

    public bool InjuryTutorial { get; set; }

    public bool AssaultTutorial { get; set; }

    public bool AssaultCopAssignmentTutorial { get; set; }

    public bool LootBoxTutorial { get; set; }

    public bool DisloyalTacticsTutorial { get; set; }

    public bool FirstAssault { get; set; }

    public bool FirstInvestigation { get; set; }

    public bool CarterInvestigation { get; set; }

    /// <summary>
    /// Covers every property of this class; any flag added later has to be cleared here as well.
    /// </summary>
    public void ResetTutorials()
    {
        FirstPinTutorial = false;
        BlackJackShown = false;
        TacticsCluesTutorialEnded = false;
        CIPTutorial = false;
        CrimePinTutorial = false;
        TextQuestTutorial = false;
        DayZeroAssault = false;
        TacticsPinTutorial = false;
        InvestigationPinTutorial = false;
        SideQuestPinTutorial = false;
        PlatinumPinTutorial = false;
        CopUpgradeTutorial = false;
        TabsTutorial = false;
        ShiftEndTutorial = false;
        InvestigationScreenTutorial = false;
        InvestigationMorningTutorial = false;
        InterrogationFailTutorial = false;
        LoyaltyTutorial = false;
        InjuryTutorial = false;
        AssaultTutorial = false;
        AssaultCopAssignmentTutorial = false;
        LootBoxTutorial = false;
        DisloyalTacticsTutorial = false;
        FirstAssault = false;
        FirstInvestigation = false;
        CarterInvestigation = false;
    }
}
