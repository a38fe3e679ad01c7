/*
 * Tracks one assault scenario in play by combining the static per-id records from AssaultDatabase
 * and AssaultEntryDatabase with saved progress, held as one AssaultEntry per entry record. The id
 * constructor builds fresh entries. After XML loading, OnDeserialization must run to reattach the
 * static data, because data, entriesData and each entry's back reference are not serialized. Each
 * day, StartTheDay schedules the opening messages on the assault's first day and then spawns the
 * special objective assignment. That assignment respawns itself after a failure until the shift
 * ends or the objective is completed. ConcludeTheDay and FinishWiretaps deal with entries that are
 * still wiretapping at the end of the day.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Assault
{
    private AssaultData data;
    private List<AssaultEntryData> entriesData;

    /// <summary>
    /// Used by the XML serializer. data and entriesData stay null until OnDeserialization, so
    /// data-backed members such as LocationId, DaysLeft or StartTheDay throw a
    /// NullReferenceException if used before then.
    /// </summary>
    public Assault()
    {
        Entries = new List<AssaultEntry>();
    }
    
    public Assault(string id)
    {
        Id = id;
        // The indexer record supplies Day, Time, Deadline and LocationId for the members below.
        data = AssaultDatabase.Instance[id];
        // One AssaultEntry is built per record, in the order GetEntries returns them, so
        // Entries[i] pairs with entriesData[i]; OnDeserialization depends on that pairing.
        entriesData = AssaultEntryDatabase.Instance.GetEntries(id);

        Entries = new List<AssaultEntry>();
        for (int i = 0; i < entriesData.Count; i++)
        {
            var entry = new AssaultEntry(this, entriesData[i]);
            Entries.Add(entry);
        }
    }

    public string Id { get; set; }

    /// <summary>
    /// Text keys are the assault id plus a suffix, e.g. the id CARWASH reads CARWASH_SENDER here
    /// and CARWASH_TITLE for Title.
    /// </summary>
    [XmlIgnore] public string Sender => TextDatabase.Localize(Id + "_SENDER");

    [XmlIgnore] public string Title => TextDatabase.Localize(Id + "_TITLE");

    [XmlIgnore] public string ShortDescription => TextDatabase.Localize(Id + "_SHORT");

    [XmlIgnore] public string LongDescription => TextDatabase.Localize(Id + "_TEXT");

    [XmlIgnore] public string SpecialObjectiveLong => TextDatabase.Localize(Id + "_SPECIAL");

    [XmlIgnore] public string SpecialObjectiveShort => TextDatabase.Localize(Id + "_SPECIALSHORT");

    [XmlIgnore] public string LocationId => data.LocationId;
    
    public bool SpecialObjectiveCompleted { get; set; }

    /// <summary>
    /// Goes negative after the deadline: a deadline of 12 on day 14 gives -2, and PastDeadline is
    /// then true, while on day 12 this is 0 and PastDeadline is still false.
    /// </summary>
    [XmlIgnore] public int DaysLeft => data.Deadline - GameManager.State.Day;

    [XmlIgnore] public bool IsFirstDay => GameManager.State.Day == data.Day;

    [XmlIgnore] public bool PastDeadline => GameManager.State.Day > data.Deadline;
    
    public List<AssaultEntry> Entries { get; set; }

    public bool Finished { get; set; }

    /// <summary>
    /// True as soon as any entry has a wiretap cop set.
    /// </summary>
    [XmlIgnore] public bool UsingWiretap
    {
        get
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].IsWiretapping) return true;
            }

            return false;
        }
    }

    /// <summary>
    /// True only when every entry has all three intel flags set; with no entries at all it is true.
    /// </summary>
    [XmlIgnore] public bool GotAllIntel
    {
        get
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].NumIntel != 3) return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Same rule for cops: every entry needs all three slots filled, and an empty list counts as
    /// true.
    /// </summary>
    [XmlIgnore] public bool AssignedAllCops
    {
        get
        {
            for (int i = 0; i < Entries.Count; i++)
            {
                if (Entries[i].NumCops != 3) return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Builds a prepared CARWASH assault. Six cops are added for today only, and the first two
    /// entries each get all intel unlocked and all three slots filled. The special objective is
    /// marked done, so SpawnObjective does nothing for it. The CARWASH data must yield at least two
    /// entries. AssignCop takes 1-based slot numbers and, on any day other than 0, moves the slot's
    /// items from the inventory to the cop.
    /// </summary>
    public static Assault CreateCarwashAssault()
    {
        var josnaitis = GameManager.State.Employees.AddCopForTodayOnly("COP0031");
        var hackenchef = GameManager.State.Employees.AddCopForTodayOnly("COP0076");
        var bodeCelmir = GameManager.State.Employees.AddCopForTodayOnly("COP0074");
        var baluCenijus = GameManager.State.Employees.AddCopForTodayOnly("COP0075");
        var belajBatareika = GameManager.State.Employees.AddCopForTodayOnly("COP0044");
        var sotaNievojimas = GameManager.State.Employees.AddCopForTodayOnly("COP0030");
        
        var carwashAssault = new Assault("CARWASH");
        carwashAssault.SpecialObjectiveCompleted = true;
            
        carwashAssault.Entries[0].IntelUnlocked[0] = true;
        carwashAssault.Entries[0].IntelUnlocked[1] = true;
        carwashAssault.Entries[0].IntelUnlocked[2] = true;
        carwashAssault.Entries[0].AssignCop(1, josnaitis);
        carwashAssault.Entries[0].AssignCop(2, hackenchef);
        carwashAssault.Entries[0].AssignCop(3, bodeCelmir);
        
        carwashAssault.Entries[1].IntelUnlocked[0] = true;
        carwashAssault.Entries[1].IntelUnlocked[1] = true;
        carwashAssault.Entries[1].IntelUnlocked[2] = true;
        carwashAssault.Entries[1].AssignCop(1, baluCenijus);
        carwashAssault.Entries[1].AssignCop(2, belajBatareika);
        carwashAssault.Entries[1].AssignCop(3, sotaNievojimas);
        
        return carwashAssault;
    }
    
    /// <summary>
    /// Handles at most one wiretapping entry per call. The first one found shows a message, and
    /// closing that message completes its wiretap, unlocking all its intel, and then invokes
    /// callback. If no entry is wiretapping, callback runs immediately.
    /// </summary>
    public void FinishWiretaps(Action callback)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            if(Entries[i].IsWiretapping)
            {
                void OnFinish()
                {
                    Entries[i].FinishWiretap();
                    callback();
                }
                
                var text = TextDatabase.Localize("WiretapCompleteMessage");
            
                SimpleMessageWindow.Instance.Show(TextDatabase.Localize("Wiretap"), string.Empty, text, OnFinish);
                return;
            }
        }
        
        callback();
    }

    /// <summary>
    /// Finished assaults are skipped. On the assault's start day, the intro message is scheduled at
    /// the record's time, and for TIEASSAULT a teaser message is scheduled at time - 2. Only
    /// closing the intro spawns the objective, at that same time. On any other day the objective is
    /// spawned at time 0 right away.
    /// </summary>
    public void StartTheDay()
    {
        if(Finished) return;
        
        var time = GameUtilities.DataTimeToGameTime(data.Time);

        if (GameManager.State.Day == data.Day)
        {            
            if (Id == "TIEASSAULT")
            {
                DayManager.ScheduleAction(time - 2, () =>
                {
                    GenericMessageWindow.Instance.Show(TextDatabase.Localize("TieAssaultStartTitle"),
                            TextDatabase.Localize("TieAssaultStartSender"),
                            TextDatabase.Localize("TieAssaultStartMessage"),
                            AssetCategory.Assaults, "TieAssaultMessage",
                            null, MessageItemTypes.Assault, null,
                            TextDatabase.Localize("Continue"));
                });
            }
            
            DayManager.ScheduleAction(time, () =>
            {
            GenericMessageWindow.Instance.Show(Title,
                    Sender,
                    LongDescription,
                    AssetCategory.Assaults, Id + "_START",
                    null, MessageItemTypes.Assault, () =>
                    {
                        // The first assault to reach this point makes the assault feature
                        // available.
                        GameManager.State.Assaults.IsUnlocked = true;
                        AssaultScreen.Instance.Show(this, null);
                        SpawnObjective(time);
                    },
                    TextDatabase.Localize("Continue"));
            });
        }
        else
        {
            SpawnObjective(0f);
        }
    }
    
    /// <summary>
    /// Returns the reserved-item count from the first entry that has this cop in any slot, or 0
    /// when the cop is in no slot.
    /// </summary>
    public int GetNumReservedItemsForCop(string copId)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            var entry = Entries[i];
            for (int j = 0; j < 3; j++)
            {
                if(entry.CopsAssigned[j] == copId)
                {
                    return entry.GetNumReservedItemsForCop(copId);
                }
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Nothing spawns once the special objective is done or the assault has no location. The
    /// failure callback spawns a fresh assignment at time 0 while the shift is still running, so a
    /// failed objective keeps reappearing for the rest of the shift.
    /// </summary>
    private void SpawnObjective(float time)
    {
        if (this.SpecialObjectiveCompleted || string.IsNullOrEmpty(data.LocationId)) return;
        
        var assignment = new AssaultObjectiveAssignment(this, () =>
        {
            if(!GameManager.State.ShiftFinished) SpawnObjective(0f);
        });

        assignment.Time = time;
        DayManager.ScheduleAction(assignment.Time, () =>
        {
            DayManager.Instance.AddAssignmentInstanly(assignment);
        });
    }
    
    /// <summary>
    /// Must run after loading, before any data-backed member is used. It expects the saved Entries
    /// to have at least as many items as the database now returns for this id, matched index by
    /// index.
    /// </summary>
    public void OnDeserialization()
    {
        data = AssaultDatabase.Instance[Id];
        entriesData = AssaultEntryDatabase.Instance.GetEntries(Id);
        
        for (int i = 0; i < entriesData.Count; i++)
        {
            Entries[i].OnDeserialization(this, entriesData[i]);
        }
    }

    /// <summary>
    /// Compares the cop's id against every slot of every entry.
    /// </summary>
    public bool IsCopAssigned(Employee cop)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                if (cop.Id == Entries[i].CopsAssigned[j])
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Blanks every slot that holds this cop, in all entries, so a cop listed more than once is
    /// cleared everywhere.
    /// </summary>
    public void RemoveCop(Employee cop)
    {
        for (int i = 0; i < Entries.Count; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                if (cop.Id == Entries[i].CopsAssigned[j])
                {
                    Entries[i].CopsAssigned[j] = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Every cop still wiretapping at the end of the day has energy set to 1.
    /// </summary>
    public void ConcludeTheDay()
    {
        if (Finished) return;

        foreach (var entry in Entries)
        {
            if (entry.IsWiretapping)
            {
                GameManager.State.Employees[entry.WiretapCopId].Stats.Energy = 1;
            }
        }
    }
}
