/*
 * Holds every assault started so far, in the order they were added, and passes day start, day end
 * and load events on to each of them. The string indexer looks an assault up by id through a
 * cache. The active assault is the first unfinished one, and OnAssaultTacticsFinished marks it
 * finished and clears the tactics state.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class AssaultManager
{
    private Dictionary<string, Assault> dic = new Dictionary<string, Assault>();
    
    public AssaultManager()
    {
        Items = new List<Assault>();
    }
    
    public bool WiretapUnlocked { get; set; }
    public List<Assault> Items { get; set; }
    public bool IsUnlocked { get; set; }

    /// <summary>
    /// The cache is rebuilt only when its size differs from Items, such as after StartTheDay adds
    /// an assault. With a repeated id the later assault wins. An unknown id yields null.
    /// </summary>
    public Assault this[string id]
    {
        get
        {
            if (dic.Count != Items.Count)
            {
                dic.Clear();
                for (int i = 0; i < Items.Count; i++)
                {
                    var assault = Items[i];
                    dic[assault.Id] = assault;
                }
            }

            Assault a = null;
            dic.TryGetValue(id, out a);
            return a;
        }
    }
    
    [XmlIgnore]
    public Assault ActiveAssault
    {
        get
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (!Items[i].Finished)
                {
                    return Items[i];
                }
            }

            return null;
        }
    }

    public void OnDeserialization()
    {
        foreach (var assault in Items)
        {
            assault.OnDeserialization();
        }
    }

    /// <summary>
    /// Today's assault from the database is added before the loop, so it starts on the same day it
    /// appears; after that, every unfinished assault runs its own StartTheDay.
    /// </summary>
    public void StartTheDay()
    {
        var todaysAssault = AssaultDatabase.Instance.GetTodaysAssault(GameManager.State.Day);
        if (todaysAssault != null)
        {
            var assault = new Assault(todaysAssault.Id);
            Items.Add(assault);
        }

        for (int i = 0; i < Items.Count; i++)
        {
            if (!Items[i].Finished)
            {
                Items[i].StartTheDay();
            }
        }
    }

    public void ConcludeTheDay()
    {
        foreach (var assault in Items)
        {
            assault.ConcludeTheDay();
        }
    }
    
    public void OnAssaultTacticsFinished()
    {
        if (ActiveAssault != null)
        {
            ActiveAssault.Finished = true;
        }
        
        GameManager.State.Tactics.Clear();
    }
}
