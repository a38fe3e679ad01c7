/*
 * Holds one cop's daily task on an investigation: either searching for clues or searching frames
 * for the suspect whose Version equals the numeric value of Action. InvestigationCops creates
 * items, calls Initialize to link the investigation, and calls DoAction from DoWork. DoAction
 * stores its outcome in FoundSomthing, which Title, Description and ProgressMessage read to build
 * the player's progress text. Only CopId and the public properties are serialized, so the
 * investigation link must be restored through Initialize after loading.
 */
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// The work item of a cop that is doing work for the investigation
/// </summary>
[System.Serializable]
public class InvestigationWorkItem
{
    /// <summary>
    /// Backing field for Action. Any value other than FindClues is cast to int and used as a
    /// suspect version.
    /// </summary>
    private InvestigationActions action;
    /// <summary>
    /// Private and not serialized; it is null until Initialize runs, and Description,
    /// ProgressMessage and DoAction fail without it.
    /// </summary>
    private Investigation investigation;
    
    /// <summary>
    /// Empty work item. Needed for serialization.
    /// </summary>
    public InvestigationWorkItem()
    {

    }

    /// <summary>
    /// The employee doing this work
    /// </summary>
    public string CopId { get; set; }

    [XmlIgnore]
    public Employee Cop
    {
        // The employee is looked up again on every access; the Action setter checks for null in
        // case the id is unknown.
        get { return GameManager.State.Employees[CopId]; }
    }

    /// <summary>
    /// The task this employee is doing
    /// </summary>
    public InvestigationActions Action
    {
        get { return action; }
        set
        {
            action = value;
            if (this.Cop != null)
            {
                // Mirrors the task onto the employee so that the employee's own
                // InvestigationAction matches this item.
                this.Cop.InvestigationAction = action;
            }
        }
    }

    [XmlIgnore]
    public Sprite ActionIcon
    {
        get
        {
            return InvestigationDatabase.GetActionIcon(Action);
        }
    }

    [XmlIgnore]
    public string Title
    {
        get
        {
            if (Action == InvestigationActions.FindClues)
            {
                return string.Format(TextDatabase.Localize("SearchNewCluesTitle"), Cop.Surname);
            }
            return string.Format(TextDatabase.Localize("SearchNewFrameTitle"), Cop.Surname);
        }
    }

    [XmlIgnore]
    public string Description
    {
        get {
            if (Action == InvestigationActions.FindClues)
            {
                return string.Format(TextDatabase.Localize("SearchNewCluesDescription"), Cop.Surname);
            }
            else
            {
                // For example, an Action whose numeric value is 2 targets the suspect with Version
                // 2; versions run from 1 up to the number of suspects, assigned when the
                // investigation starts.
                int version = (int)Action;
                return string.Format(TextDatabase.Localize("SearchNewFrameDescription"), Cop.Surname, version)
                    + " (" + investigation.GetSuspectForVersion(version).Title+")";
            }
        }
    }

    [XmlIgnore]
    public string ProgressMessage
    {
        get
        {
            if (Action == InvestigationActions.FindClues)
            {
                if (FoundSomthing)
                {
                    return string.Format(TextDatabase.Localize("InvestigationProgressFoundClues"), Cop.Surname);
                }
                else
                {
                    return string.Format(TextDatabase.Localize("InvestigationProgressNoNewClues"), Cop.Surname);
                }
            }
            else
            {
                int version = (int)Action;
                if (FoundSomthing)
                {
                    return string.Format(TextDatabase.Localize("InvestigationProgressFoundFrames"), Cop.Surname, (int)Action)
                        + " (" + investigation.GetSuspectForVersion(version).Title + ")";
                }
                else
                {
                    return string.Format(TextDatabase.Localize("InvestigationProgressNoNewFrames"), Cop.Surname, (int)Action) 
                        + " (" + investigation.GetSuspectForVersion(version).Title + ")";
                }
            }
        }
    }

    public bool FoundSomthing { get; set; }

    public void Initialize(Investigation investigation)
    {
        this.investigation = investigation;
    }

    //
    // Simulation
    //

    public void DoAction()
    {
        // Reset first so that a day with no success does not keep the previous result.
        FoundSomthing = false;
        if (Action == InvestigationActions.FindClues)
        {
            FindClues(investigation);
        }
        else
        {
            FindFrames(investigation.GetSuspectForVersion((int)Action));            
        }

        // This runs after either search and clears only the employee's action; the item's own
        // Action field keeps its value.
        Cop.ConsumeEnergy(3);
        Cop.InvestigationAction = InvestigationActions.None;
    }

    private void FindClues(Investigation investigation)
    {
        bool drunkOrTired = Cop.Stats.IsDrunk || Cop.Stats.IsTired;
        // Float range from 0 to 100, used as a percentage roll by intelligence 0, which is the
        // only level that rolls here.
        float random = Random.Range(0, 100f);
        switch (Cop.Stats.Intelligence)
        {
            case 0:
                // At intelligence 0, a drunk or tired cop finds a clue only on a roll above 80,
                // which is about a 20% chance; otherwise the roll must be above 50.
                if (drunkOrTired)
                {
                    if (random > 80f)
                    {
                        FoundSomthing = investigation.Clues.AddRandomeClues(1);
                    }
                }
                else if (random > 50f)
                {
                    FoundSomthing = investigation.Clues.AddRandomeClues(1);
                }
                break;
            case 1:
                if (drunkOrTired)
                {
                    // From intelligence 1 upward there is no roll: being drunk or tired only
                    // lowers the number of clues asked for by one. Intelligence values outside 0
                    // to 3 match no case and find nothing.
                    FoundSomthing = investigation.Clues.AddRandomeClues(1);

                }
                else
                {
                    FoundSomthing = investigation.Clues.AddRandomeClues(2);
                }
                break;
            case 2:
                if (drunkOrTired)
                {
                    FoundSomthing = investigation.Clues.AddRandomeClues(2);
                }
                else
                {
                    FoundSomthing = investigation.Clues.AddRandomeClues(3);
                }
                break;
            case 3:
                if (drunkOrTired)
                {
                    FoundSomthing = investigation.Clues.AddRandomeClues(3);
                }
                else
                {
                    FoundSomthing = investigation.Clues.AddRandomeClues(4);
                }
                break;
        }        
    }

    private void FindFrames(SuspectInvestigation investigation)
    {
        bool drunkOrTired = Cop.Stats.IsDrunk || Cop.Stats.IsTired;
        float random = Random.Range(0, 100f);
        switch (Cop.Stats.Intelligence)
        {
            case 0:
                if (drunkOrTired)
                {
                    if (random > 80f)
                    {
                        // Intelligence 0 uses the same 20% and 50% chances as FindClues, with the
                        // suspect in place of the investigation.
                        FoundSomthing = investigation.AddRandomFrames(1, true);
                    }
                }
                else if (random > 50f)
                {
                    FoundSomthing = investigation.AddRandomFrames(1, true);
                }
                break;
            case 1:
                if (drunkOrTired)
                {
                    FoundSomthing = investigation.AddWrongFrame();

                }
                else
                {
                    FoundSomthing = investigation.AddRandomFrames(1, true);
                }
                break;
            case 2:
                if (drunkOrTired)
                {
                    FoundSomthing = investigation.AddRandomFrames(1, false);
                    if (random > 50f)
                    {
                        // The |= keeps a success from the first call even if this second call adds
                        // nothing.
                        FoundSomthing |= investigation.AddWrongFrame();
                    }
                    else
                    {
                        FoundSomthing |= investigation.AddRandomFrames(1, false);
                    }
                }
                else
                {
                    FoundSomthing = investigation.AddRandomFrames(2, true);
                }
                break;
            case 3:
                if (drunkOrTired)
                {
                    // At intelligence 3, a drunk or tired cop requests two frames with the flag
                    // false instead of three with the flag true.
                    FoundSomthing = investigation.AddRandomFrames(2, false);
                }
                else
                {
                    FoundSomthing = investigation.AddRandomFrames(3, true);
                }
                break;
        }
    }

}
