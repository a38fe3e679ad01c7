/*
 * Runs one in-game day on the map. It queues the day's assignments, moves each into the call list
 * once enough game hours have passed, updates the assignments on the map every frame and runs
 * timed one-off actions. Start either restores a day that was already under way or plays the
 * day-start sequence: it runs the queued before-start actions, calls GameManager.StartTheDay, then
 * runs the after-start actions, waiting for each one's completion callback. Update does nothing
 * until that sequence sets dayStartCompleted. The assignment and action lists are static, so they
 * outlive the scene and are emptied only by CleanUp on game over or day end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DayManager : MonoBehaviour
{
    //Variables
    [System.NonSerialized] static List<Assignment> scheduledAssignments = new List<Assignment>();
    /// <summary>
    /// One-off callbacks keyed by game hour. They are added through ScheduleAction and run at most
    /// one per frame by DoSchduledActions.
    /// </summary>
    static List<ScheduledAction> scheduledActions = new List<ScheduledAction>();
    /// <summary>
    /// Stays false until Start finishes either path, and Update returns early until then.
    /// </summary>
    bool dayStartCompleted;
    /// <summary>
    /// Once set on the last day, it keeps Update returning early while the closing story scenes
    /// play.
    /// </summary>
    bool loadingLastMission;
    /// <summary>
    /// Each action is given a completion callback, and Start waits for that callback before running
    /// the next action.
    /// </summary>
    List<System.Action<System.Action>> actionsBeforeStarting = new List<System.Action<System.Action>>();
    List<System.Action<System.Action>> actionsAfterStarting = new List<System.Action<System.Action>>();
    /// <summary>
    /// Assignments currently live on the map, whether or not they are in the call list; UpdateCalls
    /// ticks them and drops the finished ones.
    /// </summary>
    [System.NonSerialized] static List<Assignment> assignmentsOnTheMap = new List<Assignment>();

    //dependencies
    [SerializeField] CallList callList = default;
    [SerializeField] MapCameraController CameraController = default;

    /// <summary>
    /// Subscribes the static CleanUp once per process, so the static lists are reset at every day
    /// end or game over rather than when the scene unloads.
    /// </summary>
    static DayManager()
    {
        GameManager.OnGameOver += CleanUp;
        GameManager.OnDayEnd += CleanUp;
    }

    //Properties
    public bool HasPendingCalls
    {
        // True while anything is still queued, any dispatched call is unfinished, or any timed
        // assignment is waiting to be dispatched.
        get
        {
            // Scheduled assignments count
            if (scheduledAssignments.Count > 0)
            {
                return true;
            }

            // Assignments the map count
            for (int i = 0; i < assignmentsOnTheMap.Count; i++)
            {
                var assingment = assignmentsOnTheMap[i];
                //is an assingement on the way
                if (assingment.OfficersSent && !assingment.IsCallFinished)
                {
                    return true;
                }
                //the assingment is a timed assingment
                else if (!assingment.OfficersSent && assingment is TimedAssignment)
                {
                    return true;
                }
                //officers were sent and still have not returned back
                else if (GameManager.State.Day != 1 && assingment.OfficersSent && !assingment.OfficersCameBack && !assingment.CallFailedWithNoCops)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Narrower than HasPendingCalls: it counts only dispatched calls that are not finished, and it
    /// ignores the scheduled ones.
    /// </summary>
    bool HasUnfinishedCalls
    {
        get
        {
            for (int i = 0; i < assignmentsOnTheMap.Count; i++)
            {
                if (assignmentsOnTheMap[i].OfficersSent && !assignmentsOnTheMap[i].IsCallFinished)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public static DayManager Instance { get; private set; }
    /// <summary>
    /// Set when the first scheduled assignment is shown; on day 1 it enables the quiet-time
    /// fast-forward in ShowNewAssignment.
    /// </summary>
    bool firstMissionCameUp;

    //methods
    public void AddAssignmentInstanly(Assignment assignment)
    {
        // Skips scheduling and shows the assignment right away, both in the call list and on the
        // map.
        callList.AddNewItem(assignment);
        assignmentsOnTheMap.Add(assignment);
    }

    /// <summary>
    /// Adds the assignment to the map only, so it is updated each frame but never listed as a call.
    /// </summary>
    public void AddAssignmentForUpdate(Assignment assignment)
    {
        assignmentsOnTheMap.Add(assignment);
    }

    /// <summary>
    /// Puts the assignment on the map and dispatches the given officers immediately, without going
    /// through the call list.
    /// </summary>
    public void AddFakeAssignment(Assignment assignment, List<Resource> officers)
    {
        assignmentsOnTheMap.Add(assignment);
        assignment.SendOfficers(officers);
    }


    public void ScheduleAssignment(Assignment assignment)
    {
        scheduledAssignments.Add(assignment);
    }

    /// <summary>
    /// Searches only the queued assignments, so a tactics assignment that has already been shown
    /// returns null.
    /// </summary>
    public static TacticsAssignment GetTacticsAssignment()
    {
        foreach (var assignment in scheduledAssignments)
        {
            if (assignment is TacticsAssignment)
            {
                return assignment as TacticsAssignment;
            }
        }
        return null;
    }

    public InvestigationAssignment AddGangInvestigation(string investigationId)
    {
        // A repeat request for an id already on the map returns that same assignment instead of
        // creating a duplicate.
        InvestigationAssignment investigation = GetAssignment(investigationId) as InvestigationAssignment;

        if (investigation == null)
        {
            InvestigationData investigationData = InvestigationDatabase.Instance[investigationId];
            investigation = new InvestigationAssignment(investigationData);
            callList.AddNewItem(investigation);
            assignmentsOnTheMap.Add(investigation);
        }
        return investigation;
    }

    /// <summary>
    /// Actions added after Start has passed this stage are never run, because the list is cleared
    /// after it is processed.
    /// </summary>
    public void DoActionBeforeStartingDay(System.Action<System.Action> action)
    {
        actionsBeforeStarting.Add(action);
    }

    public void DoActionWhenStartingDay(System.Action<System.Action> action)
    {
        actionsAfterStarting.Add(action);
    }

    void Awake()
    {
        // Set in Awake so other scripts can reach this instance before any Start runs.
        Instance = this;
    }

    IEnumerator Start()
    {
        if (GameManager.State.DayStarted)
        {
            MusicManager.Instance.ResumeMusic(2);
        }

        InputManager.CurrentMapCategory = InputMapCategories.Default;
        // A scene reload mid-day or after the shift keeps the static assignments, so the call list
        // and routes are rebuilt instead of replaying the intro.
        if (GameManager.State.DayStarted || GameManager.State.ShiftFinished)
        {
            // Loading scene with the day already started
            yield return new WaitUntil(() => MapRoutePlanner.Initialized);
            
            // Routes need the route planner, which is why this loop runs only after the wait for
            // MapRoutePlanner.Initialized.
            foreach (var assignment in assignmentsOnTheMap)
            {
                if (assignment.IsDone) continue;

                // Assignments that have not been dispatched go back into the call list. Dispatched
                // ones, or ones flagged for removal, only get their routes rebuilt.
                if (!assignment.OfficersSent && !assignment.ShouldRemoveCall)
                {
                    callList.AddNewItem(assignment);
                }
                else
                {
                    //Is assignment was just loaded, it will re-initialize their routes
                    assignment.ReInitializeRoute();
                }
            }
            yield return new WaitForSeconds(0.5f);
            dayStartCompleted = true;
            ScreenFade.FadeIn();
            yield break;
        }

        // Running the swip.
        StartCoroutine(CameraController.StartupAnimation());

        // Starting the day normally
        dayStartCompleted = false;
        // The screen stays faded out while windows preload and the story missions are queued, then
        // fades in once UI bundle loading ends.
        ScreenFade.FadeOut();

        // Preload windows for better performance.
        BaseWindowSingleton<EmployeeInfoWindow>.PreloadWindow();
        BaseWindowSingleton<GenericMessageWindow>.PreloadWindow();

        // Only queues the missions; nothing appears until Update releases them by game time.
        AddStoryMissions();
        yield return new WaitWhile(() => UIAssetBundleAsyncLoadQueue.IsLoading);
        ScreenFade.FadeIn();
        yield return new WaitForSeconds(0.5f);


        // before starting the day.
        foreach (var action in actionsBeforeStarting)
        {
            bool actionDone = false;
            // The flag is captured by the lambda, so the wait ends only after the action reports
            // completion and every window is closed.
            action(() => { actionDone = true; });
            yield return new WaitUntil(() => actionDone && !WindowManager.AnyWindowOpen);
        }
        actionsBeforeStarting.Clear();

        // Wait on the map for 2 seconds

        yield return new WaitForSeconds(2f);

        Debug.Log(">>>>>>>>>>> Starting the day!");
        // GameManager.StartTheDay makes GameManager.DayStarted true, which is one of the
        // conditions Update checks.
        GameManager.StartTheDay();


        foreach (var action in actionsAfterStarting)
        {
            bool actionDone = false;
            action(() => { actionDone = true; });
            yield return new WaitUntil(() => actionDone && !WindowManager.AnyWindowOpen);
        }
        actionsAfterStarting.Clear();

        //Wait for the camera Animation to end
        yield return new WaitWhile(() => CameraController.DoingStartupAnimation);
        // One extra frame after the camera animation before Update is allowed to run.
        yield return null;
        dayStartCompleted = true;
    }

    void Update()
    {
        // Time and calls advance only while the game is unpaused, the day has started, Start has
        // finished and the pin tutorial is not showing.
        if (GameManager.IsPaused || !GameManager.DayStarted || !dayStartCompleted || Map.ShowingPinTutorial)
        {
            return;
        }

        // On the last day, this also stops the day from advancing once the closing sequence
        // begins.
        if (LoadLastMission())
        {
            return;
        }
        // Advances game time before the new-item check, so assignments whose hour has just been
        // reached appear in the same frame.
        GameManager.UpdateDay();

        AddNewItems();
        UpdateCalls();
        DoSchduledActions();
    }

    /// <summary>
    /// Does anything only on the final day (Day equal to NumDays), and only once the shift is
    /// finished.
    /// </summary>
    bool LoadLastMission()
    {
        if (GameManager.State.Day != GameParametersDatabase.Instance.NumDays)
        {
            return false;
        }

        if (loadingLastMission) { return true; }

        // hack - wait for shift finished screen to load assignments
        if (GameManager.State.ShiftFinished)
        {
            if (MusicManager.Instance.IsPlaying)
            {
                MusicManager.Instance.StopMusic(2);
            }
            //Playin Last mission
            loadingLastMission = true;
            // The three story scenes play in sequence through nested completion callbacks; the
            // final one sets up the last mission and loads the police station scene.
            StorySceneObjectPlayer.Show("S37", () =>
            {
                StorySceneVideoPlayer.Show("S37-2", () =>
                {
                    StorySceneObjectPlayer.Show("S38", () =>
                    {
                        GameManager.State.Tactics.InitializeLastMission();
                        GameLevelManager.LoadLevel("PoliceStation", false);
                    });
                });
            });
            return true;
        }
        return false;
    }

    void AddStoryMissions()
    {
        // Day 0 bypasses the normal crime, investigation and tactics queues. It either jumps to
        // the furthest stage reached or queues the first day-zero assignment.
        if (GameManager.State.Day == 0)
        {
            // day 0 mission
            if (GameManager.GameSave.DayZero.ReachedAssault)
            {
                DayZeroAssignment.ShowAssault(() => { });
            }
            else if (GameManager.GameSave.DayZero.ReachedInvestigation)
            {
                DayZeroAssignment.ShowInvestigation(() => { });
            }
            else
            {
                scheduledAssignments.Add(new DayZeroAssignment());
            }
            return;
        }

        // add crimes
        AddCrimes();

        // investigations
        AddInvestigations();

        // add tactics
        AddTactics();
    }

    void AddCrimes()
    {
        // Crimes are queued, not shown; each one appears when its Time in hours is reached.
        List<Crime> todayCrimes = GameManager.State.Crimes.GetTodayCrimes();
        foreach (Crime c in todayCrimes)
        {
            scheduledAssignments.Add(c);
        }

        // preload dispatch windows (for better performance)
        if (todayCrimes.Count > 0)
        {
            DispatchWindowSingletone<CrimeDispatchWindow>.PreloadWindow();
            BaseWindowSingleton<CrimeReportWindow>.PreloadWindow();
        }
    }
    void AddInvestigations()
    {
        // The dispatch windows are also preloaded when investigations are already under way, even
        // if none start today.
        List<InvestigationData> ids = InvestigationDatabase.Instance.GetItemsForDay(GameManager.State.Day);
        foreach (InvestigationData id in ids)
        {
            InvestigationAssignment investigation = new InvestigationAssignment(id);
            scheduledAssignments.Add(investigation);
        }

        // preload dispatch windows (for better performance)
        if (ids.Count > 0 || GameManager.State.Investigations.Items.Count > 0)
        {
            DispatchWindowSingletone<InvestigationDispatchWindow>.PreloadWindow();
            DispatchWindowSingletone<ArrestDispatchWindow>.PreloadWindow();
            BaseWindowSingleton<InvestigationScreen>.PreloadWindow();
        }
    }

    void AddTactics()
    {
        List<TacticsData> tacticsToday = TacticsDatabase.Instance.GetItemsForDay(GameManager.State.Day);
        foreach (TacticsData td in tacticsToday)
        {
            TacticsAssignment tactics = new TacticsAssignment(td);
            scheduledAssignments.Add(tactics);
        }

        // preload dispatch windows (for better performance)
        if (tacticsToday.Count > 0)
        {
            DispatchWindowSingletone<TacticsDispatchWindow>.PreloadWindow();
        }
    }

    void AddNewItems()
    {
        ShowNewAssignment();
    }

    void UpdateCalls()
    {
        if (Map.ShowingPinTutorial)
        {
            return;
        }

        for (int i = 0; i < assignmentsOnTheMap.Count; i++)
        {
            Assignment a = assignmentsOnTheMap[i];

            if (a.IsDone)
            {
                // The index is stepped back so the element that shifts into slot i is not skipped.
                assignmentsOnTheMap.RemoveAt(i);
                //as the removed element decrements the total indexes 
                i--;
            }
            else
            {
                // The frame time is scaled by game speed; for example, 0.02 s at TimeScale 2
                // advances each call by 0.04.
                assignmentsOnTheMap[i].Update(Time.deltaTime * GameManager.TimeScale);
            }
        }
    }

    void ShowNewAssignment()
    {
        // On day 1, once the first call has shown up and the player has nothing active, the next
        // queued assignment's Time is set to 0 so it appears immediately.
        if (GameManager.State.Day == 1 && firstMissionCameUp)
        {
            if (!HasUnfinishedCalls && callList.NumActiveCalls == 0)
            {
                if (scheduledAssignments.Count > 0)
                {
                    scheduledAssignments[0].Time = 0;
                }
            }
        }

        for (int i = 0; i < scheduledAssignments.Count; i++)
        {
            Assignment a = scheduledAssignments[i];
            // Takes the first due entry in list order, not the earliest. With HoursPassed 3.5 and
            // times [5, 2, 3], the 2 is shown this frame and the 3 on the next.
            if (a.Time <= GameManager.State.HoursPassed)
            {
                scheduledAssignments.Remove(a);
                callList.AddNewItem(a);
                assignmentsOnTheMap.Add(a);
                firstMissionCameUp = true;
                // Only one assignment appears per frame, and the break also stops iteration over a
                // list that has just changed.
                break;
            }
        }
    }

    #region Schdeduled Actions

    /// <summary>
    /// A value-type pair of a game hour and a callback; it is copied out of the list before it is
    /// removed.
    /// </summary>
    struct ScheduledAction
    {
        public float Time;
        public System.Action Action;

        public ScheduledAction(float time, System.Action action)
        {
            this.Time = time;
            this.Action = action;
        }
    }


    void DoSchduledActions()
    {
        // Actions wait while a window or tutorial is open or time is stopped, so they never fire
        // over a dialog.
        if (WindowManager.AnyWindowOpen || GameManager.ShowingTutorial || GameManager.TimeScale == 0)
        {
            return;
        }

        float passedHours = GameManager.State.HoursPassed;
        int count = scheduledActions.Count;
        for (int i = 0; i < count; i++)
        {
            ScheduledAction a = scheduledActions[i];
            if (passedHours >= a.Time)
            {
                scheduledActions.RemoveAt(i);
                a.Action();
                // Only one due action runs per frame, and leaving the loop after RemoveAt keeps
                // the captured count from running past the list.
                break;
            }
        }
    }

    public static void ScheduleAction(float passedHours, System.Action action)
    {
        // The hour is clamped to the day. With DayLengthInHours 8, a request for 10 fires at 8 and
        // a request for -1 fires at 0.
        passedHours = Mathf.Clamp(passedHours, 0, GameManager.State.DayLengthInHours);

        ScheduledAction a = new ScheduledAction(passedHours, action);
        scheduledActions.Add(a);
    }

    #endregion

    /// <summary>
    /// Returns the first map assignment with a matching Id, or null if there is none. Scheduled
    /// assignments are not searched.
    /// </summary>
    Assignment GetAssignment(string id)
    {
        foreach (Assignment a in assignmentsOnTheMap)
        {
            if (a.Id == id)
            {
                return a;
            }
        }
        return null;
    }

    /// <summary>
    /// Static, because it is called from the static event subscriptions, with no instance involved.
    /// </summary>
    static void CleanUp()
    {
        assignmentsOnTheMap.Clear();
        scheduledAssignments.Clear();
        scheduledActions.Clear();
    }
}
