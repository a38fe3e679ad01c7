using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// An investigation requires lots of clues and evidence to be solved.
/// 
/// Clues will lead you to a suspect. But it's not guaranteed that the suspect that is actually the offender.
/// You start the investigation with a set of clues. These clues are known for the cop you use for the investigation.
/// 
/// Each suspect comes with a set of frames/story's. If a cop finds one that is related to a suspect the suspect will
/// be indicted and arrested the next day you can start the next day. After that a trial will tell you if you have
/// selected the right one.
/// </summary>
public class Investigation
{
    private InvestigationData data;

    private bool spawnedArrests = false;
    private static readonly int[] frameIndices = new int[] { 1, 2, 3, 4, 5, 6};
    private static List<int> tempFrameList = new List<int>();

    /// <summary>
    /// Create an empty investigation, needed for deserialization.
    /// </summary>
    public Investigation()
    {
        // The parameterless constructor leaves data unset. GangId, IsGangInvestigation,
        // IsGangBossInvestigation and Gang read data, so they need OnDeserialization to run first.
        Suspects = new List<SuspectInvestigation>();
        Clues = new InvestigationClues();
        Cops = new InvestigationCops();
        Cops.Initialize(this);
    }

    /// <summary>
    /// Start a new investigation
    /// </summary>
    /// <param name="id"></param>
    /// <param name="officer"></param>
    public Investigation(string id, Employee officer)
    {
        Id = id;
        data = InvestigationDatabase.Instance[id];

        Suspects = new List<SuspectInvestigation>();
        // The loop variable hides the field, but the expression data.Suspects still reads the
        // field that was assigned just above.
        foreach (var data in data.Suspects)
        {
            var suspectData = new SuspectInvestigation(this, data);
            Suspects.Add(suspectData);
        }
        // Suspects are shuffled before numbering, so version numbers do not follow the database
        // order. After this, versions run 1..N in list order. GetSuspectForVersion and the work
        // item actions rely on these numbers.
        Suspects = Suspects.Randomize();
        for (int i = 0; i < Suspects.Count; i++)
        {
            Suspects[i].Version = i+1;
        }

        Clues = new InvestigationClues();
        Clues.Initialize(Id);
        Cops = new InvestigationCops();
        Cops.Initialize(this);
        IsUnderInvestigation = true;
        DayStarted = GameManager.State.Day;

        // With a null officer, no initial clues or frames are added and no cop is recorded in
        // AllCopsIds.
        if (officer != null)
        {
            GetInitialClues(officer);
        }
    }

    public string Id { get; set; }
    public Sprite Image
    {
        get { return InvestigationDatabase.GetInvestigationImage(Id); }
    }
    public string Title
    {
        get { return TextDatabase.Localize(Id + "_NAME"); }
    }

    public string Description
    {
        get { return TextDatabase.Localize(Id + "_DESC"); }
    }

    public List<SuspectInvestigation> Suspects { get; set; }
    public InvestigationClues Clues { get; set; }

    [XmlIgnore]
    public Sprite FirstFrameImage
    {
        get { return InvestigationDatabase.GetInvestigationBeginFrame(Id); }
    }
    public string FirstFrameDescription
    {
        get { return TextDatabase.Localize(Id + "_FRAME_FIRST"); }
    }

    [XmlIgnore]
    public Sprite LastFrameImage
    {
        get { return InvestigationDatabase.GetInvestigationEndFrame(Id); }
    }
    public string LastFrameDescription
    {
        get { return TextDatabase.Localize(Id + "_FRAME_LAST"); }
    }

    public InvestigationCops Cops { get; set; }
    public bool IsUnderInvestigation { get; set; }
    public int DayStarted { get; set; }
    [XmlIgnore]
    public bool CanBeWorkedOn
    {
        get
        {
            // Returns false when the case is closed, when any suspect awaits conviction, or when
            // every suspect is indicted. With no suspects it is also false.
            if (CaseIsClosed)
            {
                //The case is already closed.
                return false;
            }

            int unindictedCount = 0;
            //Are all suspect indicted or are there people that have been arrested but are not going to jail yet?
            foreach (var suspect in Suspects)
            {
                if (suspect.WaitingForConviction)
                {
                    //Some suspect are waiting for the court to convict him. This case won't go
                    //any further.
                    return false;
                }
                if (!suspect.Indicted)
                {
                    unindictedCount++;
                }
            }
            return unindictedCount > 0;
        }
    }

    /// <summary>
    /// Returns if at least one suspect is convicted.
    /// </summary>
    [XmlIgnore]
    public bool SuspectIsConvicted
    {
        get
        {
            foreach (var suspect in Suspects)
            {
                if (suspect.IsConvicted)
                {
                    return true;
                }
            }
            return false;
        }
    }

    //
    // Completion
    //

    public bool CaseIsClosed { get; set; }

    //
    // Gang Information
    //

    /// <summary>
    /// Returns the gang id is it was a gang investigation
    /// </summary>
    [XmlIgnore]
    public string GangId
    {
        get
        {
            return data.GangId;
        }
    }

    /// <summary>
    /// Returns true of the investigation is about a certain gang
    /// </summary>
    [XmlIgnore]
    public bool IsGangInvestigation
    {
        get
        {
            return !string.IsNullOrEmpty(data.GangId);
        }
    }

    /// <summary>
    /// Returns if the investigation is the investigation found on the gang boss
    /// </summary>
    [XmlIgnore]
    public bool IsGangBossInvestigation
    {
        get
        {
            return IsGangInvestigation && GangDatabase.Instance.IsBossGangInvestigation(data.Id);
        }
    }

    /// <summary>
    /// Get the gang associated with this investigation
    /// </summary>
    [XmlIgnore]
    public Gang Gang
    {
        get
        {
            // Without a gang id this returns null rather than looking up the gang collection.
            if (string.IsNullOrEmpty(data.GangId)) return null;
            return GameManager.State.Gangs[data.GangId];
        }
    }

    #region Initialization

    /// <summary>
    /// Initialize the game state with an investigation that is complete for testing.
    /// </summary>
    /// <param name="id"></param>
    public void InitializeForTesting(string id)
    {
        Id = id;
        data = InvestigationDatabase.Instance[id];

        Suspects = new List<SuspectInvestigation>();
        foreach (var data in data.Suspects)
        {
            var suspectData = new SuspectInvestigation(this, data);
            Suspects.Add(suspectData);

            //Fill the suspect with all info if the suspect is to be in the testing case
            suspectData.FoundFrames.AddRange(new int[] { 1, 2, 3, 4, 5 });
            // Testing suspects get frames 1 to 5 and are marked indicted and arrested, so no
            // arrests spawn and no trials run for them.
            suspectData.Sequence = new int[] { 1, 2, 3, 4, 5 };
            suspectData.Indicted = true;
            suspectData.IsArrested = true;
        }
        Suspects = Suspects.Randomize();
        for (int i = 0; i < Suspects.Count; i++)
        {
            Suspects[i].Version = i+1;
        }

        Clues = new InvestigationClues();
        Clues.Initialize(Id);
        Cops = new InvestigationCops();
        Cops.Initialize(this);
        IsUnderInvestigation = false;
        CaseIsClosed = true;
    }

    #endregion 

    /// <summary>
    /// The investigation is instantiated during deserialization. Here we give the object a chance to
    /// rebuild itself.
    /// </summary>
    public void OnDeserialization(GameState gamestate)
    {
        // data must be restored before the suspects rebuild, since they take this investigation as
        // their parent. Clues and Cops keep their investigation reference outside serialization,
        // so they are re-linked here.
        data = InvestigationDatabase.Instance[Id];
        foreach (var item in Suspects)
        {
            item.OnDeserialization(this);
        }
        Clues.Initialize(Id);
        Cops.Initialize(this);
    }

    /// <summary>
    /// Get the suspect assosiated wth a certain version. This method is used by the investigation cops to find
    /// the suspect that, depending on the versions, will be investigated by the cops.
    /// </summary>
    /// <param name="version"></param>
    /// <returns></returns>
    public SuspectInvestigation GetSuspectForVersion(int version)
    {
        foreach (var item in Suspects)
        {
            if (item.Version == version)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Invoked before the day starts to allow the investigation to spawn arrest.
    /// </summary>
    public void StartTheDay()
    {
        // Clearing the flag lets SpawnArrests run again at each day start, even if arrests were
        // spawned earlier.
        spawnedArrests = false;
        SpawnArrests();

        //Only do trails if there is an investigation. If there is no 
        //investigation in progress the player must have closed it.
        if (IsUnderInvestigation)
        {
            DoTrials();
        }
    }

    public void Simulate()
    {
        // With no work items, nothing is simulated and no progress message is posted.
        if (Cops.WorkItems.Count == 0)
        {
            //There are no cops on this investigation.
            return;
        }

        Cops.DoWork(this);
        MessageList.Instance.AddNewMessage(Title, string.Empty,
            MessageItemTypes.Investigation, () => BaseWindowSingleton<InvestigationProgressWindow>.Instance.Show(this));
    }

    /// <summary>
    /// Listen to event when a suspect is indicted and call spawn arrests
    /// </summary>
    public void OnSuspectIndicted()
    {
        // Without an active DayManager, nothing is spawned and cops stay assigned. Arrests then
        // wait for the next StartTheDay.
        if (DayManager.Instance != null)
        {
            SpawnArrests();
            // Once a suspect is indicted, every cop on the case is released, not only the one who
            // found the frame.
            SetCopsFree();
        }
    }

    public void ShowCourtMessage(SuspectInvestigation suspect, System.Action callback = null)
    {
        string text = string.Format(TextDatabase.Localize("InvestigationTrialMessage"), suspect.Investigation.Title, suspect.FullName);
        BaseWindowSingleton<GenericMessageWindow>.Instance.Show(TextDatabase.Localize("InvestigationTrialTitle"), null, text, AssetCategory.Messages,
            "Investigation Trial", "Court Order", MessageItemTypes.Investigation, callback);
    }

    public void CloseCase()
    {
        CaseIsClosed = true;
        
        //Increase the professionalism of all cops who were involved in this case.
        Dictionary<string, ProfessionalismChange> changes = new Dictionary<string, ProfessionalismChange>();
        List<Employee> employees = new List<Employee>();
        foreach (var id in Cops.AllCopsIds)
        {
            var officer = GameManager.State.Employees[id];
            if (officer == null || officer.IsDead || officer.IsFired)
            {
                continue;
            }
            employees.Add(officer);
        }
        // The multiplier is computed over living, non-fired officers only. Each of them gets
        // CaseClosedProfessionalismAward times that value.
        int multiplier = ProfessionalismChange.GetProfessionalismMultiplier(employees, true);
        foreach (var employee in employees)
        {
            int change = GameParametersDatabase.Instance.CaseClosedProfessionalismAward * multiplier;
            changes[employee.Id] = new ProfessionalismChange(employee, change);
        }

        //Show the message
        BaseWindowSingleton<InvestigationResultsWindow>.Instance.ShowInvestigation(this, changes, () =>
            //An in your face mission
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.ShowFeministMessage(() => GameManager.State.InYourFaceMissions.CheckSpecialConditions()));
    }

    private void SetCopsFree()
    {
        // Iterates backwards because RemoveCop removes the current item from WorkItems.
        for (int i = Cops.WorkItems.Count-1; i >= 0; i--)
        {
            //Remove the cop from the work items if all of the
            //suspects are arrested and prosecuted.
            Cops.RemoveCop(Cops.WorkItems[i].Cop);
        }
    }

    /// <summary>
    /// Spawn the assignment to arrest a suspect.
    /// </summary>
    private void SpawnArrests()
    {
        // No arrest assignments are created once the shift has finished.
        if (spawnedArrests || GameManager.State.ShiftFinished) return;

        for (int i = 0; i < Suspects.Count; i++)
        {
            var suspect = Suspects[i];
            if (!suspect.Indicted || Suspects[i].IsArrested)
            {
                //Only spawn an assignment for indicted suspects that have not been arrested yet.
                continue;
            }

            // In a gang boss case, the guilty suspect gets a single gang tactics arrest instead of
            // the day and night pair.
            if (suspect.IsGuilty && IsGangBossInvestigation)
            {
                //Show the gang tactics arrest
                var gangTacticsArrest = new GangTacticsArrest(suspect);
                DayManager.Instance.AddAssignmentInstanly(gangTacticsArrest);
            }
            else
            {
                //Randomly choose to send first cops to the day of the night location.
                //If the reverse is do then the police will first arrive at a empty location.
                var dayArrest = new InvestigationArrest(suspect, true);
                var nightArrest = new InvestigationArrest(suspect, false);
                // A 50/50 roll decides whether the day or the night location is queued first.
                if (UnityEngine.Random.Range(0, 100) < 50)
                {
                    DayManager.Instance.AddAssignmentInstanly(dayArrest);
                    DayManager.Instance.AddAssignmentInstanly(nightArrest);
                }
                else
                {
                    DayManager.Instance.AddAssignmentInstanly(nightArrest);
                    DayManager.Instance.AddAssignmentInstanly(dayArrest);
                }
            }

        }
    }

    /// <summary>
    /// Do the trials for all arested suspects
    /// </summary>
    private void DoTrials()
    {
        for (int i = 0; i < Suspects.Count; i++)
        {
            var suspect = Suspects[i];
            // Each arrested suspect is tried only until convicted or exonerated, so a verdict is
            // never retried.
            if (suspect.IsArrested && !suspect.IsConvicted && !suspect.IsExonerated)
            {
                suspect.DoTrial();
            }
        }
    }

    /// <summary>
    /// Invoked when the day ends to clear all cops work items.
    /// </summary>
    public void EndTheDay()
    {
        Cops.Clear();
    }

    /// <summary>
    /// Invoked when the gang is closed
    /// </summary>
    public void FailBecauseOfGangClosed()
    {
        CaseIsClosed = true;
    }

    /// <summary>
    /// Get the initial clues when starting an investigation
    /// </summary>
    /// <param name="officer"></param>
    private void GetInitialClues(Employee officer)
    {
        // Intelligence 0 gives 3 clues and 2 frames, and 1 gives 3 clues and 3 frames via the
        // shouldBeWrong path. Intelligence 2 gives 4 and 4, and anything higher gives 5 and 5.
        // Clues are capped by the five clue numbers available.
        if (officer.Stats.Intelligence == 0)
        {
            Clues.AddRandomeClues(3);
            AddRandomFrames(2, false);
        }
        else if (officer.Stats.Intelligence == 1)
        {
            Clues.AddRandomeClues(3);
            AddRandomFrames(3, true);
        }
        else if (officer.Stats.Intelligence == 2)
        {
            Clues.AddRandomeClues(4);
            AddRandomFrames(4, false);
        }
        else
        {
            //Experts will give you all the knowledge you need.
            Clues.AddRandomeClues(5);
            AddRandomFrames(5, false);
        }
        // Records the starting officer so CloseCase rewards them too.
        Cops.AllCopsIds.Add(officer.Id);
    }

    /// <summary>
    /// Add random frames to the suspects.
    /// </summary>
    /// <param name="count">The maximum number of frames to add.</param>
    /// <param name="shouldBeWrong">If the frames added should be wrong frames.</param>
    private void AddRandomFrames(int count, bool shouldBeWrong)
    {
        // The tries counter bounds the loop to 100 picks. Without it, the loop would never end
        // when chosen suspects refuse every frame.
        int tries = 100;

        while (count > 0 && tries > 0)
        {
            int index = UnityEngine.Random.Range(0, Suspects.Count);
            var suspect = Suspects[index];

            if (shouldBeWrong)
            {
                // In the shouldBeWrong path only frame 6 is offered, so count drops only for
                // suspects that accept it.
                if (suspect.AddFrame(6))
                {
                    count--;
                }
            }
            else
            {
                // tempFrameList is static and shared by all instances, so it is cleared and
                // refilled before each use.
                tempFrameList.Clear();
                tempFrameList.AddRange(frameIndices);
                for (int j = 0; j < suspect.FoundFrames.Count; j++)
                {
                    //Remove the frame's that are already in
                    tempFrameList.Remove(suspect.FoundFrames[j]);
                }
                // A suspect already holding all six frames is skipped and the pick still costs a
                // try.
                if (tempFrameList.Count > 0 && suspect.AddFrame(tempFrameList.PopRandomItem()))
                {
                    count--;
                }
            }
            tries--;
        }
    }
}
