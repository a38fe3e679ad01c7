using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Get a list of all investigations and their state
/// </summary>
[System.Serializable]
public class InvestigationCollection
{
    //Keeping a dictionary speeds up the read from
    //indexer by id
    private bool investigationsSimulated = false;
    private Dictionary<string, Investigation> dic = new Dictionary<string, Investigation>();

    public InvestigationCollection()
    {
        Items = new List<Investigation>();
    }

    /// <summary>
    /// All current investigations
    /// </summary>
    public List<Investigation> Items { get; set; }

    /// <summary>
    /// True if there are any investigations
    /// </summary>
    public bool IsUnlocked
    {
        get { return Items.Count != 0; }
    }

    /// <summary>
    /// The amount of closed cases
    /// </summary>
    public int NumCasesSolved { get; set; }

    public int NumWorkingCases
    {
        get { 
            int workingCount = 0;
            for (int i = 0; i < Items.Count; i++) {
                if (Items[i].CanBeWorkedOn)
                {
                    workingCount++;
                }
            }
            return workingCount;
        }
    }

    /// <summary>
    /// Get an investigation by it's index
    /// </summary>
    public Investigation this[int index]
    {
        get { return Items[index]; }
    }

    /// <summary>
    /// Find an investigation by id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Investigation this[string id]
    {
        get
        {
            // The cache is rebuilt only when the counts differ. Swapping items without changing
            // the count leaves it stale. Unknown ids return null.
            if (dic.Count != Items.Count)
            {
                //We're outofsynch
                dic.Clear();
                for (int i = 0; i < Items.Count; i++)
                {
                    var investigation = Items[i];
                    dic[investigation.Id] = investigation;
                }
            }

            Investigation investigation2 = null;
            dic.TryGetValue(id, out investigation2);
            return investigation2;
        }
    }

    /// <summary>
    /// True is there is a judge available to talk to. 
    /// This is true when one of the personal investigations causes a judge to be
    /// available.
    /// </summary>
    public bool IsJudgeAvailable
    {
        get;
        set;
    }

    public void OnDeserialization(GameState state)
    {
        foreach (var item in Items)
        {
            item.OnDeserialization(state);
        }
    }


    /// <summary>
    /// Invoked when the day is started to allow investigations to update there state
    /// or keep running.
    /// </summary>
    public void StartTheDay()
    {
        investigationsSimulated = false;
        foreach (var investigation in Items)
        {
            // Closed cases are skipped for day start and simulation, but EndTheDay still clears
            // their cops.
            if (!investigation.CaseIsClosed)
            {
                investigation.StartTheDay();
            }
        }
    }

    /// <summary>
    /// Call this method when the player e.g. introduced evidence to the judge. The
    /// judge will then be available to talk to.
    /// </summary>
    public void MakeFriendsWithJudge()
    {
        IsJudgeAvailable = true;
    }

    /// <summary>
    /// Add an investigation
    /// </summary>
    /// <param name="investigation"></param>
    public void Add(Investigation investigation)
    {
        Items.Add(investigation);
    }

    /// <summary>
    /// Call this before the day is updated to simulate the investigation progression
    /// before the assignments are simulated.
    /// </summary>
    /// <param name="deltaTime"></param>
    public void UpdateDay(float deltaTime)
    {
        // Investigations are simulated once in the last two hours of the day. The flag is reset in
        // StartTheDay.
        if (GameManager.State.HoursPassed >= GameManager.State.DayLengthInHours-2)
        {
            Simulate();
        }
    }


    private void Simulate()
    {
        if (investigationsSimulated)
        {
            return;
        }

        // The flag is set before the loop so later UpdateDay calls in the same window do nothing.
        investigationsSimulated = true;
        foreach (var investigation in Items)
        {
            if (!investigation.CaseIsClosed)
            {
                investigation.Simulate();
            }
        }

        if (MapCardList.Instance != null)
        {
            MapCardList.Instance.UpdateCards();
        }
    }

    /// <summary>
    /// Invoked when the day ends to clear all cops work items.
    /// </summary>
    public void EndTheDay()
    {
        foreach (var investigation in Items)
        {
            investigation.EndTheDay();
        }
    }

    /// <summary>
    /// Get the current investigation for a certain gang.
    /// </summary>
    /// <returns></returns>
    public Investigation GetCurrentGangInvestigation(Gang gang)
    {
        foreach (var item in Items)
        {
            // Returns the first open case for the gang, or null.
            if (!item.CaseIsClosed && item.GangId == gang.Id)
            {
                return item;
            }
        }
        return null;
    }


}
