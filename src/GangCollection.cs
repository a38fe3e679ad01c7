/*
 * Holds the gangs the player has started investigating and provides lookup by id and aggregate
 * state. It forwards day start and loading to every gang. It also stores which torture locations
 * and whether the doctor are unlocked, and TortureLocationUnlocked reads those flags.
 */
using System;
using System.Collections.Generic;

public class GangCollection
{
    /// <summary>
    /// Id lookup cache that the indexer builds lazily from Items.
    /// </summary>
    Dictionary<string, Gang> dic = new Dictionary<string, Gang>();

    public GangCollection()
    {
        this.Items = new List<Gang>();
        
        // The Introduced flags are left at their default value of false.
        this.ChurchUnlocked = false;        
        this.BarnUnlocked = false;        
        this.MorgueUnlocked = false;        

        this.DoctorIsUnlocked = false;
    }

    public List<Gang> Items { get; set; }

    /// <summary>
    /// Counts as unlocked as soon as any gang has been added.
    /// </summary>
    public bool IsUnlocked { get { return this.Items.Count != 0; } }

    public Gang this[string id]
    {
        get 
        {
            // The cache is rebuilt only when its size differs from Items, for example after
            // StartInvestigation adds a gang. If two gangs share an Id, the later one wins.
            if (dic.Count != Items.Count)
            {
                dic.Clear();
                for (int i = 0; i < Items.Count; i++)
                {
                    var item = Items[i];
                    dic[item.Id] = item;
                }                    
            }

            Gang gang = null;
            // Returns null for an unknown id instead of throwing.
            dic.TryGetValue(id, out gang);

            return gang;
        }
    }

    public int NumActiveGangs
    {
        get
        {
            int result = 0;
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].IsActive)
                    result++;
            }
            return result;
        }
    }

    public bool ChurchUnlocked { get; set; }

    public bool ChurchIntroduced { get; set; }    

    public bool BarnUnlocked { get; set; }

    public bool BarnIntroduced { get; set; }    

    public bool MorgueUnlocked { get; set; }

    public bool MorgueIntroduced { get; set; }    

    /// <summary>
    /// Torture becomes available once any one of the three locations is unlocked.
    /// </summary>
    public bool TortureUnlocked { get { return ChurchUnlocked || BarnUnlocked || MorgueUnlocked; } }

    public bool DoctorIsUnlocked { get; set; }

    public bool EliminatedAllGangs
    {
        get
        {
            // Fewer than two gangs never counts as all eliminated, even when the only gang is
            // eliminated.
            if (Items.Count < 2)
                return false;
            
            foreach (var item in Items)
            {
                if (!item.IsEliminated)
                    return false;
            }
            return true;
        }
    }

    public void OnDeserialization()
    {
        foreach (var item in this.Items)
            item.OnDeserialization();
    }

    public void StartTheDay()
    {
        foreach (var gang in Items)
        {
            gang.StartTheDay();
        }
    }

    public void StartInvestigation(Gang gang, bool successfull)
    {
        // Only a successful start marks the gang as investigated, but the gang is added to Items
        // either way.
        if (!gang.IsBeingInvestigated && successfull)
            gang.IsBeingInvestigated = true;
        Items.Add(gang);
    }

    public bool TortureLocationUnlocked(GangTortureLocations location)
    {
        switch (location)
        {
            case GangTortureLocations.Church:
                return ChurchUnlocked;
            case GangTortureLocations.Barn:
                return BarnUnlocked;
            case GangTortureLocations.Morgue:
                return MorgueUnlocked;
            default:
                // Any other location value throws.
                throw new Exception("Invalid location: " + location);
        }

    }

}
