/*
 * Keeps the police roster and runs the daily cycle of the shift. Employees, DeadEmployees,
 * FiredEmployees and CarterEmployees are saved. CurrentShift and AbsentEmployees are not saved;
 * InitializeNewDay rebuilds them each day. A day runs in this order: InitializeNewDay sorts out
 * fired and dead cops, works out attendance and queues story events; then StartTheDay, EndTheDay
 * and ConcludeTheDay run. The instant hire, fire and send-home methods change the shift during the
 * day and update map cards when a map exists. Story events are mostly queued as ShiftStartScreen
 * or DayManager callbacks and do not run at once.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class EmployeeCollection
{
    /// <summary>
    /// Generic day-off reason id that starts the Neptune chain.
    /// </summary>
    private const int NeptuneReasonId = 4;

    /// <summary>
    /// Last day on which InitializeNewDayMusicianPreset advanced its step. It stops a second call
    /// on the same day from advancing the step again.
    /// </summary>
    private int dayAdded;
    /// <summary>
    /// Last day DoEmployeesArrived scheduled arrivals. It makes the method run once per day.
    /// </summary>
    private int dayInitialized;

    /// <summary>
    /// Starts every list and helper object empty, so a new collection never holds a null list.
    /// </summary>
    public EmployeeCollection()
    {
        Employees = new List<Employee>();
        CurrentShift = new List<Employee>();
        AbsentEmployees = new List<Employee>();
        Candidates = new CandidateCollection();
        PercyBrother = new PercyBrother();
        Snitch = new Snitch();
        DeadEmployees = new List<Employee>();
        FiredEmployees = new List<Employee>();
        CarterEmployees = new List<Employee>();
        PreviousDayCopIds = new List<string>();
        GenericDayOffReasons = new List<int>();
        NeptuneDayOffReasons = new List<int>();
        SpecialFoodPreferences = new List<int>();
        ShowedFoodPreferences = new List<int>();
        ReplacementIds = new List<string>();
    }

    public List<Employee> Employees { get; set; }

    /// <summary>
    /// Counts only active cops. Dead, fired and Carter cops and today-only cops are not included.
    /// </summary>
    public int Count
    {
        get { return Employees.Count; }
    }

    /// <summary>
    /// Employees that will interact with the player today
    /// </summary>
    [XmlIgnore]
    public List<Employee> CurrentShift { get; private set; }

    /// <summary>
    /// Cops ordered to work who failed GetReadyForWork, or who were made absent by MakeCopAbsent
    /// during the day.
    /// </summary>
    [XmlIgnore]
    public List<Employee> AbsentEmployees { get; private set; }

    /// <summary>
    /// Id cache behind the string indexer. InitializeNewDay and AddCopForTodayOnly put entries in
    /// directly; the indexer rebuilds it from the four saved lists when its size is wrong.
    /// </summary>
    private Dictionary<string, Employee> employeeDic = new Dictionary<string, Employee>();

    /// <summary>
    /// Looks a cop up by id across the active, dead, fired and Carter lists. On day 0 it only reads
    /// the cache, which AddCopForTodayOnly fills. On other days it rebuilds the cache when the
    /// entry count differs from the four lists' total. For example, InitializeNewDay caches 5
    /// active cops; with 2 dead the total is 7, and 5 != 7 forces a rebuild. Returns null for an
    /// unknown id.
    /// </summary>
    public Employee this[string id]
    {
        get
        {
            if (GameManager.State.Day == 0)
            {
                return employeeDic.ContainsKey(id) ? employeeDic[id] : null;
            }
            // A matching count counts as up to date. On a rebuild the lists are walked in order,
            // so a later list wins if an id repeats.
            if (employeeDic.Count !=  Employees.Count + DeadEmployees.Count + FiredEmployees.Count + CarterEmployees.Count)
            {
                employeeDic.Clear();
                foreach (Employee employee in Employees)
                {
                    employeeDic[employee.Id] = employee;
                }
                foreach (Employee employee in DeadEmployees)
                {
                    employeeDic[employee.Id] = employee;
                }
                foreach (Employee employee in FiredEmployees)
                {
                    employeeDic[employee.Id] = employee;
                }
                foreach (Employee employee in CarterEmployees)
                {
                    employeeDic[employee.Id] = employee;
                }
            }
            Employee result = null;
            employeeDic.TryGetValue(id, out result);
            return result;
        }
    }

    /// <summary>
    /// Reads only the active roster by position.
    /// </summary>
    public Employee this[int index]
    {
        get { return Employees[index]; }
    }

    /// <summary>
    /// Filled by InitializeNewDay with cops whose IsDead is set. Funerals and replacements read it.
    /// </summary>
    public List<Employee> DeadEmployees
    {
        get;
        set;
    }

    /// <summary>
    /// Filled by InitializeNewDay with cops whose IsFired is set. HireInstantly takes a rehired cop
    /// back out.
    /// </summary>
    public List<Employee> FiredEmployees
    {
        get;
        set;
    }

    public List<Employee> CarterEmployees
    {
        get;
        set;
    }

    /// <summary>
    /// Ids of the shift as it stood at ConcludeTheDay. An unpaid funeral on the next day uses them
    /// to pick whose happiness drops.
    /// </summary>
    public List<string> PreviousDayCopIds
    {
        get;
        set;
    }

    public int OfficersDied { get; set; }

    public int OfficersFired { get; set; }

    public CandidateCollection Candidates { get; set; }

    public PercyBrother PercyBrother { get; set; }

    public Snitch Snitch { get; set; }

    public bool IsPoliceStationIntroduced
    {
        get { return GameManager.State.Day >= GameParametersDatabase.Instance.PoliceStationIntroductionDay; }
    }

    /// <summary>
    /// Highest roster size seen so far. InitializeNewDay raises it and nothing here lowers it.
    /// </summary>
    public int MaxNumEmployees { get; set; }

    /// <summary>
    /// Day-off reason ids outside 21–30, seeded by InitializeNewGame. GetGenericDayOffReason draws
    /// from this pool at random.
    /// </summary>
    public List<int> GenericDayOffReasons { get; set; }

    /// <summary>
    /// Day-off reason ids 21–30. Once the chain is activated they are handed out from the front.
    /// </summary>
    public List<int> NeptuneDayOffReasons { get; set; }

    public bool NeptuneDayOffReasonsActivated { get; set; }

    /// <summary>
    /// Step counter of the COP0072 story. It goes from 0 to 5, one step per day.
    /// </summary>
    public int MusicianPresetDayOffReason { get; set; }

    public bool IsUsingBadTires { get; set; }

    public List<int> SpecialFoodPreferences { get; set; }

    public List<int> ShowedFoodPreferences { get; set; }

    /// <summary>
    /// Chosen again each day by InitializeNewDayStinkingPreset from the cops on shift.
    /// </summary>
    [XmlIgnore]
    public string CopRefusesToGoWithSinkingId { get; set; }

    [XmlIgnore]
    public bool ShouldShowFeministMessage { get; set; }

    /// <summary>
    /// Ids still waiting to be handed out by DoNameReplacement. They are saved, so day 34 carries
    /// on with what day 33 left over.
    /// </summary>
    public List<string> ReplacementIds { get; set; }

    /// <summary>
    /// Returns the cop with the highest Stats.Worth, or null when the roster is empty. The
    /// comparison is strict, so on a tie the earliest cop wins. For example, worths 3, 5, 5 give
    /// the second cop.
    /// </summary>
    public Employee BestCop
    {
        get
        {
            if (Employees.Count == 0)
            {
                return null;
            }
            Employee bestCop = null;
            for (int i = 0; i < Employees.Count; i++)
            {
                Employee cop = Employees[i];
                if (bestCop == null || cop.Stats.Worth > bestCop.Stats.Worth)
                {
                    bestCop = cop;
                }
            }
            return bestCop;
        }
    }

    /// <summary>
    /// Call this after loading. It passes the load step on to every cop in the four saved lists.
    /// The unsaved shift lists are filled only by the next InitializeNewDay.
    /// </summary>
    public void OnDeserialization()
    {
        foreach (Employee employee in Employees)
        {
            employee.OnDeserialization();
        }
        foreach (Employee employee in DeadEmployees)
        {
            employee.OnDeserialization();
        }
        foreach (Employee employee in FiredEmployees)
        {
            employee.OnDeserialization();
        }
        foreach (Employee employee in CarterEmployees)
        {
            employee.OnDeserialization();
        }
    }

    /// <summary>
    /// Hires the cold-open presets or the initial presets. Each gets HireDay 1 and is ordered to
    /// work, so the first InitializeNewDay puts them on shift. Only a normal start seeds the
    /// day-off reason pools, the food preferences and the optional streamer cop.
    /// </summary>
    public void InitializeNewGame(bool coldOpen)
    {
        foreach (EmployeeData data in EmployeeDatabase.Instance.Items)
        {
            if ((coldOpen && data.Preset == PresetTypes.ColdOpen) || (!coldOpen && data.Preset == PresetTypes.Initial))
            {
                Employee employee = new Employee(data.Id);
                employee.HireDay = 1;
                employee.IsOrderedToWork = true;
                Employees.Add(employee);
            }
        }
        if (!coldOpen)
        {
            // Reason ids start at 1 and split by value. For example, a database of 35 reasons
            // gives 10 ids (21–30) to the chain and 25 to the generic pool.
            for (int i = 1; i <= DayOffReasonDatabase.Instance.Items.Length; i++)
            {
                if (i >= 21 && i <= 30)
                {
                    NeptuneDayOffReasons.Add(i);
                }
                else
                {
                    GenericDayOffReasons.Add(i);
                }
            }
            NeptuneDayOffReasonsActivated = false;
            SpecialFoodPreferences.AddRange(new int[] { 17, 18, 21, 24 });
            if (!string.IsNullOrEmpty(StreamerWindowActivator.StreamerCopId))
            {
                Employee employee = new Employee(StreamerWindowActivator.StreamerCopId);
                employee.HireDay = 1;
                employee.IsOrderedToWork = true;
                Employees.Add(employee);
            }
        }
    }

    /// <summary>
    /// Creates a cop who is on shift and can be found through the cache, but is not in Employees.
    /// The cop is therefore never saved, counted or moved by InitializeNewDay. This suits day 0,
    /// where the indexer reads only the cache.
    /// </summary>
    public Employee AddCopForTodayOnly(string id)
    {
        Employee employee = new Employee(id);
        employee.IsWorkingToday = true;
        CurrentShift.Add(employee);
        employeeDic[id] = employee;
        return employee;
    }

    /// <summary>
    /// Clearing the cache is harmless after day 0, because the indexer rebuilds it. On day 0
    /// lookups return null until cops are added again.
    /// </summary>
    public void ClearTodayOnlyCops()
    {
        CurrentShift.Clear();
        employeeDic.Clear();
    }

    /// <summary>
    /// Resets today's lists and cache, then builds the shift. The order of steps matters: removals,
    /// Percy's brother, attendance, then story events that read CurrentShift. Day 0 only adds two
    /// fixed cops (when the day-0 save has no progress) and returns. Day 1 orders the whole roster
    /// to work.
    /// </summary>
    public void InitializeNewDay()
    {
        CurrentShift.Clear();
        AbsentEmployees.Clear();
        employeeDic.Clear();
        if (GameManager.State.Day == 0)
        {
            if (!GameManager.GameSave.DayZero.HasProgress)
            {
                AddCopForTodayOnly("COP0073");
                AddCopForTodayOnly("COP0077");
            }
            return;
        }
        if (GameManager.State.Day == 1)
        {
            for (int i = 0; i < Employees.Count; i++)
            {
                Employees[i].IsOrderedToWork = true;
            }
        }
        // Fired and dead cops leave the roster before attendance. Their copies in FiredEmployees
        // and DeadEmployees keep them findable by id.
        FiredEmployees.AddRange(Employees.FindAll(e => e.IsFired));
        DeadEmployees.AddRange(Employees.FindAll(e => e.IsDead));
        Employees.RemoveAll(e => e.IsFired || e.IsDead);

        // PercyBrother can add COP0065 to Employees with an order to work. It must run before the
        // attendance loop so that cop is included.
        PercyBrother.InitializeNewDay();
        InitializeNewDayMusicianPreset();

        foreach (Employee employee in Employees)
        {
            employee.InitializeNewDay();
            // Only ordered cops are rolled. If GetReadyForWork fails, the cop is marked absent
            // without a proper reason.
            if (employee.IsOrderedToWork)
            {
                if (employee.GetReadyForWork())
                {
                    employee.IsWorkingToday = true;
                    CurrentShift.Add(employee);
                }
                else
                {
                    AbsentEmployees.Add(employee);
                    employee.IsAbsentWitoutProperReason = true;
                    employee.IsWorkingToday = false;
                }
            }
            else
            {
                employee.IsWorkingToday = false;
            }
            // An order lasts one day. The next day only brings cops who were ordered again.
            employee.IsOrderedToWork = false;
            // Only active cops go into the cache. When dead or fired cops exist, the indexer's
            // count check then rebuilds it on the first lookup.
            employeeDic[employee.Id] = employee;
        }
        CurrentShift.RemoveAll(e => !e.IsWorkingToday);
        Candidates.RefreshListIfNeeded();
        if (MaxNumEmployees < Employees.Count)
        {
            MaxNumEmployees = Employees.Count;
        }
        // Must run after the shift is built, because it picks from CurrentShift.
        InitializeNewDayStinkingPreset();

        DoEmployeesArrived();
        DoReplacements();
        DoFunerals();
        DoNameReplacement();
    }

    /// <summary>
    /// Picks the next day-off reason. While the chain is active, ids 21–30 come out in stored order
    /// until none are left. On or after NeptuneStartDay, before activation, reason 4 is forced out
    /// of the generic pool and starts the chain. Before that day a random draw of 4 is redrawn and
    /// 4 is put back. Returns 0 once the generic pool is empty.
    /// </summary>
    public int GetGenericDayOffReason()
    {
        if (NeptuneDayOffReasonsActivated && NeptuneDayOffReasons.Count > 0)
        {
            return NeptuneDayOffReasons.PopItemAt(0);
        }
        if (GenericDayOffReasons.Count > 0)
        {
            int reason = 0;
            if (GameManager.State.Day >= GameParametersDatabase.Instance.NeptuneStartDay && !NeptuneDayOffReasonsActivated)
            {
                reason = NeptuneReasonId;
                // Remove Neptune
                GenericDayOffReasons.Remove(NeptuneReasonId);
            }
            else
            {
                reason = GenericDayOffReasons.PopRandomItem();
                if (reason == NeptuneReasonId)
                {
                    reason = GenericDayOffReasons.PopRandomItem();
                    GenericDayOffReasons.Add(NeptuneReasonId);
                }
            }
            if (reason == NeptuneReasonId)
            {
                Debug.Log("Neptune reasons activated.");
                NeptuneDayOffReasonsActivated = true;
            }
            return reason;
        }
        return 0;
    }

    /// <summary>
    /// Does nothing if the cop is already on shift. Unlike HireInstantly, it touches neither
    /// Employees, sorting nor map cards.
    /// </summary>
    public void AddToCurrentShiftInstantly(Employee employee)
    {
        if (CurrentShift.Contains(employee))
        {
            return;
        }
        CurrentShift.Add(employee);
        employee.IsWorkingToday = true;
    }

    /// <summary>
    /// Moves a cop from the shift to the absent list; the Contains check stops the cop from being
    /// listed twice.
    /// </summary>
    public void MakeCopAbsent(Employee employee)
    {
        if (!AbsentEmployees.Contains(employee))
        {
            AbsentEmployees.Add(employee);
        }
        CurrentShift.Remove(employee);
        employee.IsAbsentWitoutProperReason = true;
        employee.IsWorkingToday = false;
    }

    /// <summary>
    /// Counts a worked day only for roster cops who are on shift. Today-only cops are not in
    /// Employees, so they are skipped.
    /// </summary>
    public void StartTheDay()
    {
        foreach (Employee employee in Employees)
        {
            if (employee.IsWorkingToday)
            {
                employee.NumberOfDaysWorked++;
            }
        }
        Snitch.StartTheDay();
    }

    /// <summary>
    /// Reuses an existing record if the indexer knows the id (for example a fired or Carter cop),
    /// clearing IsFired and taking it out of those lists. Otherwise it creates a new cop. In both
    /// cases HireDay becomes today, and the cop joins the roster and the sorted shift at once.
    /// </summary>
    public Employee HireInstantly(string id)
    {
        Employee employee = this[id];
        if (employee != null)
        {
            CarterEmployees.Remove(employee);
            FiredEmployees.Remove(employee);
            employee.IsFired = false;
            employee.EverStartedTheDay = true;
        }
        else
        {
            employee = new Employee(id);
        }
        employee.HireDay = GameManager.State.Day;
        employee.IsWorkingToday = true;
        employee.EverStartedTheDay = true;
        Employees.Add(employee);
        CurrentShift.Add(employee);
        // Sorting uses Employee's own ordering, so the shift keeps a fixed order after an
        // insertion.
        CurrentShift.Sort();
        if (MapCardList.Instance != null)
        {
            MapCardList.Instance.AddNewCopCard(employee);
        }
        return employee;
    }

    /// <summary>
    /// Puts a cop on today's shift without adding them to Employees. It does not check whether the
    /// cop is already on shift.
    /// </summary>
    public void ForceBringCopToWork(Employee employee)
    {
        employee.ForcedToWork = true;
        employee.IsWorkingToday = true;
        employee.EverStartedTheDay = true;
        CurrentShift.Add(employee);
        CurrentShift.Sort();
        if (MapCardList.Instance != null)
        {
            MapCardList.Instance.AddNewCopCard(employee);
        }
    }

    public void ForceSendHome(Employee employee)
    {
        employee.ForcedToWork = false;
        employee.ShouldBeRemoved = true;
        employee.IsWorkingToday = false;
        CurrentShift.Remove(employee);
        CurrentShift.Sort();
        if (MapCardList.Instance != null)
        {
            MapCardList.Instance.UpdateCards();
        }
    }

    /// <summary>
    /// The cop stays in Employees until the next InitializeNewDay moves them to FiredEmployees.
    /// </summary>
    public void FireInstantly(string id)
    {
        Employee employee = this[id];
        employee.IsFired = true;
        employee.IsWorkingToday = false;
        CurrentShift.Remove(employee);
        if (MapCardList.Instance != null)
        {
            MapCardList.Instance.RemoveCopCard(employee);
        }
    }

    /// <summary>
    /// Like FireInstantly, but also sets ShouldBeRemoved and leaves the map card alone.
    /// </summary>
    public void MakeDisappear(string id)
    {
        Employee employee = this[id];
        employee.IsFired = true;
        employee.IsWorkingToday = false;
        CurrentShift.Remove(employee);
        employee.ShouldBeRemoved = true;
    }

    public bool IsHired(Employee employee)
    {
        return Employees.Contains(employee);
    }

    /// <summary>
    /// Leaves AbsentEmployees unchanged. Only the shift loses the cop.
    /// </summary>
    public void SendHome(Employee employee)
    {
        employee.SendHome();
        CurrentShift.Remove(employee);
    }

    /// <summary>
    /// Cops on shift spend 1 energy, unless reserved for the assault, and earn pay. Everyone else
    /// rests. ReplacementId is cleared for the shift, so names given by DoNameReplacement last one
    /// day. Items go back to the inventory last.
    /// </summary>
    public void EndTheDay()
    {
        foreach (Employee employee in Employees)
        {
            if (employee.IsWorkingToday)
            {
                if (!employee.IsReservedForAssult)
                {
                    employee.ConsumeEnergy(1, true);
                }
                employee.EarnMoney();
            }
            else
            {
                employee.Rest();
            }
        }
        for (int i = 0; i < CurrentShift.Count; i++)
        {
            CurrentShift[i].ReplacementId = null;
        }
        TakeBackItesm();
    }

    /// <summary>
    /// Cops reserved for the assault keep their gear. Every other cop's items go back into the
    /// shared inventory.
    /// </summary>
    public void TakeBackItesm()
    {
        foreach (Employee cop in Employees)
        {
            if (!cop.IsReservedForAssult)
            {
                GameManager.State.Inventory.Items.AddRange(cop.Items);
                cop.Items.Clear();
            }
        }
    }

    /// <summary>
    /// Hands out inventory items in rounds. In each round, each eligible cop on shift takes at most
    /// one item. Eligible means fewer than 4 items and an assault flag equal to forAssault. Rounds
    /// repeat until one assigns nothing. itemsToAssign is the inventory list itself, so each
    /// assignment takes the item out of the inventory. For example, with [Taser, TaserCartridge,
    /// Baton] and cops A and B: A takes the Taser plus the cartridge, B takes the Baton, and the
    /// next round stops.
    /// </summary>
    public void AutoAssignItems(bool forAssault = false)
    {
        bool assigned = false;
        List<TacticsItems> itemsToAssign = GameManager.State.Inventory.Items;
        do
        {
            assigned = false;
            for (int i = 0; i < CurrentShift.Count; i++)
            {
                Employee employee = CurrentShift[i];
                if (itemsToAssign.Count == 0)
                {
                    break;
                }
                if (employee.Items.Count == 4)
                {
                    continue;
                }
                if (forAssault != employee.IsReservedForAssult)
                {
                    continue;
                }

                for (int j = 0; j < itemsToAssign.Count; j++)
                {
                    TacticsItems item = itemsToAssign[j];
                    // Cops with character preset 10 never get a Baton.
                    if (employee.CharacterPreset == 10)
                    {
                        if (item == TacticsItems.Baton)
                        {
                            continue;
                        }
                    }
                    if (employee.Items.Contains(item))
                    {
                        continue;
                    }
                    // A Taser is only handed out when a cartridge for it is in the inventory or
                    // already held, and the same holds the other way round.
                    if (item == TacticsItems.Taser && !itemsToAssign.Contains(TacticsItems.TaserCartridge) && !employee.Items.Contains(TacticsItems.TaserCartridge))
                    {
                        continue;
                    }
                    if (item == TacticsItems.TaserCartridge && !itemsToAssign.Contains(TacticsItems.Taser) && !employee.Items.Contains(TacticsItems.Taser))
                    {
                        continue;
                    }
                    employee.Items.Add(item);
                    itemsToAssign.RemoveAt(j);
                    // If we have a Taser, auto-add a TaserCartridge
                    if (item == TacticsItems.Taser && !employee.Items.Contains(TacticsItems.TaserCartridge))
                    {
                        employee.Items.Add(TacticsItems.TaserCartridge);
                        itemsToAssign.Remove(TacticsItems.TaserCartridge);
                    }
                    if (item == TacticsItems.TaserCartridge && !employee.Items.Contains(TacticsItems.Taser))
                    {
                        employee.Items.Add(TacticsItems.Taser);
                        itemsToAssign.Remove(TacticsItems.Taser);
                    }
                    assigned = true;
                    // Stops after one item, so items spread across cops instead of filling the
                    // first one.
                    break;
                }
            }
        }
        while (assigned);
    }

    /// <summary>
    /// Takes a snapshot of the shift ids before each cop concludes the day. ShowFuneral uses them
    /// on the next day.
    /// </summary>
    public void ConcludeTheDay()
    {
        PreviousDayCopIds.Clear();
        foreach (Employee employee in CurrentShift)
        {
            PreviousDayCopIds.Add(employee.Id);
        }
        foreach (Employee employee in Employees)
        {
            employee.ConcludeTheDay();
        }
    }

    /// <summary>
    /// The cop moves to FiredEmployees at the next InitializeNewDay, and the departure is logged as
    /// an analytics event.
    /// </summary>
    public void LeaveForce(Employee employee)
    {
        employee.IsFired = true;
        employee.Stay();
        MyAnalytics.CustomEvent("CopLeftForce", new Dictionary<string, object>()
        {
            { "id", employee.Id },
            { "count", 1 }
        });
    }

    /// <summary>
    /// Works through the indexer, so dead, fired and Carter ids count too. On day 0 only the cache
    /// is checked.
    /// </summary>
    public bool Contains(string id)
    {
        return this[id] != null;
    }

    /// <summary>
    /// Records each cop asked to attend a funeral. It is cleared by DoFunerals.
    /// </summary>
    private List<Employee> copsAskedForFuneral = new List<Employee>();

    /// <summary>
    /// Cops already picked today. It stops one cop from being asked for two funerals on the same
    /// day.
    /// </summary>
    private List<Employee> copsAskForFuneral = new List<Employee>();

    /// <summary>
    /// Gives one funeral to each cop who died before today. ShowFuneral sets HadFuneral, so a cop
    /// never gets a second one.
    /// </summary>
    private void DoFunerals()
    {
        copsAskedForFuneral.Clear();
        copsAskForFuneral.Clear();
        List<Employee> animatedDeadEmployees = DeadEmployees.FindAll(e => e.DayDied < GameManager.State.Day && !e.HadFuneral);
        foreach (Employee employee in animatedDeadEmployees)
        {
            ShowFuneral(employee);
        }
    }

    /// <summary>
    /// Schedules the funeral message. A paid funeral shows at time 0; an unpaid one shows at the
    /// official end of the work day. Opening the message shows the funeral window, hurts morale
    /// when the funeral is unpaid, and tries mission IYF0013 for a male cop. A paid funeral also
    /// asks one cop on shift without a day-off reason to attend, sometimes two.
    /// </summary>
    private void ShowFuneral(Employee employee)
    {
        employee.HadFuneral = true;
        
        string title = TextDatabase.Localize("FuneralMessageTitle");
        string message = employee.FullName;
        float time = employee.HasPaidFuneral ? 0.0f : GameUtilities.DataTimeToGameTime(GameParametersDatabase.Instance.OfficialWorkDayEndHour); 

        MessageList.ScheduleNewMessage(title, message, MessageItemTypes.Generic, () =>
        {
            BaseWindowSingleton<EmployeeDiedOrInjuredWindow>.Instance.ShowFuneral(employee);
            if (!employee.HasPaidFuneral)
            {
                // Integer division: 5 ids from yesterday give 2 random picks without repeats. A
                // picked cop who is now dead loses no happiness but still uses up a pick.
                int affectedCount = PreviousDayCopIds.Count / 2;
                List<string> affectedIds = new List<string>(PreviousDayCopIds);
                for (int i = 0; i < affectedCount; i++)
                {
                    Employee affectedEmployee = this[affectedIds.PopRandomItem()];
                    if (!affectedEmployee.IsDead)
                    {
                        affectedEmployee.Stats.ChangeHappiness(-1);
                    }
                }
            }
            if (employee.Gender == GenderTypes.Male)
            {
                GameManager.State.InYourFaceMissions.TryScheduleNewMissionInstantly("IYF0013");
            }
        }, null, time);

        if (employee.HasPaidFuneral)
        {
            List<Employee> options = CurrentShift.FindAll(c => c.DayOffReasonIndex == 0 && !copsAskForFuneral.Contains(c));
            if (PercyBrother.RequestedLeave)
            {
                options.RemoveAll(c => c.Id == PercyBrother.Id);
            }
            if (options.Count > 0)
            {
                Employee cop = options.PopRandomItem();
                copsAskForFuneral.Add(cop);
                AskForFuneral(cop, employee);
                // The count is taken after the first pick, so a second cop needs at least 4
                // candidates at the start. Even then it happens with 50% chance.
                if (options.Count >= 3)
                {
                    if (UnityEngine.Random.value < 0.5f)
                    {
                        Employee cop2 = options.PopRandomItem();
                        copsAskForFuneral.Add(cop2);
                        AskForFuneral(cop2, employee);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Queues a shift-start question. If accepted, the cop leaves the shift. After a 4.0 delay
    /// through DayManager the cop gains 1 happiness, shows a return message and rejoins the shift
    /// with a new map card. The callback always runs, so the shift-start queue moves on whatever
    /// the answer.
    /// </summary>
    private void AskForFuneral(Employee cop, Employee deadCop)
    {
        copsAskedForFuneral.Add(cop);
        ShiftStartScreen.ScheduleAction((callback) =>
        {
            BaseWindowSingleton<EmployeeConfirmationWindow>.Instance.Show(cop, string.Format(TextDatabase.Localize("FuneralCopShiftMessage"), deadCop.FullName), 0, false, (accepted) =>
            {
                if (accepted)
                {
                    CurrentShift.Remove(cop);
                    cop.IsWorkingToday = false;
                    
                    DayManager.ScheduleAction(4.0f, () =>
                    {
                        cop.Stats.ChangeHappiness(+1);
                        BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(cop, TextDatabase.Localize("FuneralCopComeBackMessage"), true, () =>
                        {
                            cop.IsWorkingToday = true;
                            CurrentShift.Add(cop);
                            MapCardList.Instance.AddNewCopCard(cop);
                        });
                    });
                }
                callback();
            });
        });
    }

    /// <summary>
    /// Each cop who died before today and is flagged for replacement gets one attempt.
    /// </summary>
    private void DoReplacements()
    {
        List<Employee> deadEmployeesWaitingForReplacement = DeadEmployees.FindAll(e => e.DayDied < GameManager.State.Day && e.NeedsReplacement);
        foreach (var employee in deadEmployeesWaitingForReplacement)
        {
            DoReplacement(employee);
        }
    }

    private void DoReplacement(Employee employee)
    {
        // The flag is cleared even when there is no candidate, so a failed replacement is never
        // tried again.
        employee.NeedsReplacement = false;
        if (Candidates.Count > 0)
        {
            Employee candidate = new Employee(Candidates.GetRandomItem());
            Candidates.Hire(candidate, false);
            ShiftStartScreen.AddMessageOnShiftScreen(candidate, TextDatabase.Localize("InjuryKillMorningMessage"));
        }
    }

    /// <summary>
    /// Moves the COP0072 story on by one step per day. Steps 1–4 queue a message. Step 5 puts a
    /// message on the shift screen that hires the cop when it finishes. A counter of 5 or more ends
    /// the story. The Employee built here only supplies the messages and is not added to the
    /// roster.
    /// </summary>
    private void InitializeNewDayMusicianPreset()
    {
        if (dayAdded == GameManager.State.Day || MusicianPresetDayOffReason >= 5)
        {
            return;
        }
        dayAdded = GameManager.State.Day;
        MusicianPresetDayOffReason++;
        Employee employee = new Employee("COP0072");
        if (MusicianPresetDayOffReason <= 4)
        {
            string message = employee.CharacterPresetMessage(MusicianPresetDayOffReason);
            ShiftStartScreen.ScheduleAction((callback) =>
            {
                BaseWindowSingleton<EmployeeMessageWithoutStatsWindow>.Instance.Show(employee, message, false, () =>
                {
                    callback();
                });
            });
        }
        else if (MusicianPresetDayOffReason == 5)
        {
            string message = employee.CharacterPresetMessage(MusicianPresetDayOffReason);
            ShiftStartScreen.AddMessageOnShiftScreen(employee, message, (callback) =>
            {
                HireInstantly(employee.Id);
                callback();
            });
        }
    }

    /// <summary>
    /// Runs after attendance because it reads CurrentShift. Strauss's offer is queued as a
    /// shift-start confirmation. Accepting sends him home through SendHome; refusing calls
    /// DenyGoingHome. The callback runs in both cases, so the queue moves on.
    /// </summary>
    private void InitializeNewDayStinkingPreset()
    {
        // Chooses a random non-Strauss cop as the one who refuses to go with Strauss.
        // This runs even when Strauss is not present.
        List<Employee> employees = CurrentShift.FindAll(c => c.CharacterPreset != CharacterPreset.Strauss);
        if (employees != null && employees.Count > 0)
        {
            CopRefusesToGoWithSinkingId = employees.GetRandomItem().Id;
        }

        Employee cop = CurrentShift.Find(c => c.CharacterPreset == CharacterPreset.Strauss);
        // Strauss offers to go home only after 2 or more working days in a row, and
        // never while reserved for the assault.
        if (cop == null || cop.WorkingDaysInARow < 2 || !cop.IsWorkingToday || cop.IsReservedForAssult)
        {
            return;
        }

        ShiftStartScreen.ScheduleAction((callback) =>
        {
            BaseWindowSingleton<EmployeeConfirmationWindow>.Instance.Show(cop, cop.CharacterPresetMessage(2), 0, false, (accept) =>
            {
                if (accept)
                {
                    GameManager.State.Employees.SendHome(cop);
                }
                else
                {
                    cop.DenyGoingHome();
                }
                callback();
            });
        });
    }

    /// <summary>
    /// Schedules the story cops' arrivals that fall on today. Configured days are compared with
    /// today, apart from the darts player, who arrives whenever Jack has lost tabs at least 2 days
    /// in a row, up to TabsScreenLastDay. COP0049 is skipped if the indexer already knows that id.
    /// </summary>
    public void DoEmployeesArrived()
    {
        int day = GameManager.State.Day;
        if (day == dayInitialized)
        {
            return;
        }
        dayInitialized = day;

        if (day == GameParametersDatabase.Instance.StinkyArrivalDay)
        {
            CopArrived("COP0002", GameParametersDatabase.Instance.StinkyArrivalTime, true);
        }
        if (day == GameParametersDatabase.Instance.SuperstitiousArrivalDay)
        {
            CopArrived("COP0011", GameParametersDatabase.Instance.SuperstitiousArrivalTime, true);
        }
        if (day == GameParametersDatabase.Instance.LosesThingsArrivalDay)
        {
            if (this["COP0049"] == null)
            {
                CopArrived("COP0049", GameParametersDatabase.Instance.LosesThingsArrivalTime, true);
            }
        }
        if (GameManager.State.Jack.LosingTabsDaysInARow >= 2 && GameManager.State.Day <= GameParametersDatabase.Instance.TabsScreenLastDay)
        {
            CopArrived("COP0051", GameParametersDatabase.Instance.DartsPlayerArrivalTime, false);
        }
        if (day == GameParametersDatabase.Instance.CharlieArrivalDay)
        {
            CopArrived("COP0073", GameParametersDatabase.Instance.CharlieArrivalTime, false);
        }
    }

    /// <summary>
    /// Does nothing if the roster already contains the cop. Otherwise, at the configured time
    /// converted to game time, it shows the arrival message. Closing the message hires the cop and,
    /// if asked, sets random professionalism.
    /// </summary>
    public void CopArrived(string id, float time, bool randomStats)
    {
        Employee cop = new Employee(id);
        if (Employees.Contains(cop))
        {
            return;
        }
        DayManager.ScheduleAction(GameUtilities.DataTimeToGameTime(time), () =>
        {
            BaseWindowSingleton<EmployeeMessageWithoutStatsWindow>.Instance.Show(cop, TextDatabase.Localize(id + "_SuddenlyArrived"), true, () =>
            {
                HireInstantly(id);
                if (randomStats) ChangeArrivedCopProfessionalism(id);
            });
        });
    }

    /// <summary>
    /// Sets professionalism to a random multiple of 5. Unity's int Random.Range excludes its upper
    /// bound. Before day 20, a roll of 347 gives 347/5 = 69.4, which rounds to 69, giving 345; the
    /// values span 300–400. From day 20 they span 500–700.
    /// </summary>
    private void ChangeArrivedCopProfessionalism(string id)
    {
        Employee cop = this[id];
        if (cop != null)
        {
            if (GameManager.State.Day < 20)
            {
                cop.Stats.SetProfessionalism(Mathf.RoundToInt(Random.Range(300, 400) / 5.0f) * 5);
            }
            else
            {
                cop.Stats.SetProfessionalism(Mathf.RoundToInt(Random.Range(500, 700) / 5.0f) * 5);
            }
        }
    }

    /// <summary>
    /// Runs only on days 33 and 34. Day 33 loads six ids and gives out up to 3; day 34 gives out up
    /// to 6 of the ids left. Cops already holding a ReplacementId don't use up a slot, because of
    /// i--. For example, on day 33 with 4 cops, 3 get names; on day 34 the other 3 ids are handed
    /// out and the loop stops at an empty pool.
    /// </summary>
    private void DoNameReplacement()
    {
        if (GameManager.State.Day != 33 && GameManager.State.Day != 34)
        {
            return;
        }

        int replacementCount = 6;
        if (GameManager.State.Day == 33)
        {
            replacementCount = 3;
            ReplacementIds.Add("COP0066");
            ReplacementIds.Add("COP0067");
            ReplacementIds.Add("COP0068");
            ReplacementIds.Add("COP0069");
            ReplacementIds.Add("COP0070");
            ReplacementIds.Add("COP0071");
        }

        List<Employee> employees = new List<Employee>(CurrentShift);
        for (int i = 0; i < replacementCount && ReplacementIds.Count > 0 && employees.Count > 0; i++)
        {
            Employee employee = employees.PopItem();
            if (string.IsNullOrEmpty(employee.ReplacementId))
            {
                employee.ReplacementId = ReplacementIds.PopItem();
            }
            else
            {
                i--;
            }
        }
    }
}
