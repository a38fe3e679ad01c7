using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// The collection of cops that are doing work for the investigation and the actions that are issued
/// on them.
/// </summary>
[System.Serializable]
public class InvestigationCops
{
    private Investigation investigation;

    /// <summary>
    /// Empty investigation. Needed for serialization.
    /// </summary>
    public InvestigationCops()
    {
        WorkItems = new List<InvestigationWorkItem>();
        AllCopsIds = new List<string>();
    }

    public List<InvestigationWorkItem> WorkItems { get; set; }
    public List<string> AllCopsIds { get; set; }
    public int LastVersionWorkedOn { get; set; }

    /// <summary>
    /// Get the work item for a cop
    /// </summary>
    /// <param name="copId"></param>
    /// <returns></returns>
    public InvestigationWorkItem this[string copId]
    {
        get
        {
            for (int i = 0; i < WorkItems.Count; i++)
            {
                if (WorkItems[i].CopId == copId)
                {
                    return WorkItems[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Initialize after deserialization
    /// </summary>
    /// <param name="investigation"></param>
    public void Initialize(Investigation investigation)
    {
        this.investigation = investigation;

        foreach (var item in WorkItems)
        {
            item.Initialize(investigation);
        }
    }

    /// <summary>
    /// Add a cop that will do certain work 
    /// </summary>
    /// <param name="cop"></param>
    public InvestigationWorkItem AddCop(Employee cop)
    {
        // Adding a cop twice returns the existing work item. Only a new item sets the cop to
        // FindClues.
        var workItem = this[cop.Id];

        if (workItem == null)
        {
            workItem = new InvestigationWorkItem();
            workItem.Initialize(investigation);
            workItem.CopId = cop.Id;
            WorkItems.Add(workItem);

            cop.InvestigationAction = InvestigationActions.FindClues;
        }

        return workItem;
    }

    public void RemoveCop(Employee cop)
    {
        var workItem = this[cop.Id];

        // For a cop without a work item, Remove gets null and changes nothing, but the cop's
        // action is still reset.
        WorkItems.Remove(workItem);
        cop.InvestigationAction = InvestigationActions.None;
    }

    /// <summary>
    /// Clear all work items. Also invoked at the end of the game day to release all cops.
    /// </summary>
    public void Clear()
    {
        WorkItems.Clear();
    }


    public void DoWork(Investigation investigation)
    {
        foreach (var item in WorkItems)
        {
            item.DoAction();

            // AllCopsIds only grows, so every cop who ever worked the case is rewarded by
            // CloseCase.
            if (!AllCopsIds.Contains(item.CopId))
            {
                AllCopsIds.Add(item.CopId);
            }

            if (item.Action != InvestigationActions.FindClues)
            {
                // Any action other than FindClues is a suspect version number, as cast by the work
                // item.
                LastVersionWorkedOn = (int)item.Action;
            }
        }
    }
}
