/*
 * Holds side quest state that lasts across days and turns database entries into scheduled quests.
 * StartTheDay, skipped on the last day, schedules today's normal quests, filtered by the SIDE0018
 * and SIDE0019 success flags, and every platinum quest up to today that has not succeeded. Each
 * platinum quest carries a callback that adds its Id to PlatinumsDone on success or schedules it
 * again on failure. InitializeNewDay handles the officer stored in Platinum1CopId.
 */
using System.Collections.Generic;

public class SideQuestManager
{
    /// <summary>
    /// Ids of platinum quests that succeeded; AddPlatinumQuests skips these, so a platinum quest
    /// keeps coming back until it succeeds.
    /// </summary>
    public List<string> PlatinumsDone { get; set; } = new List<string>();
    /// <summary>
    /// Employee Id read and cleared on the next InitializeNewDay; null or empty means nothing is
    /// pending.
    /// </summary>
    public string Platinum1CopId { get; set; }
    public bool Side18IsSuccessful { get; set; }
    public bool Side19IsSuccessful { get; set; }
    public bool IsAdditionalActionUnlocked { get; set; }

    public void InitializeNewDay()
    {
        if (!string.IsNullOrEmpty(this.Platinum1CopId)) {
            Employee employee = GameManager.State.Employees[this.Platinum1CopId];
            // Cleared before anything else so this consequence runs only once.
            this.Platinum1CopId = null;
            if (employee.IsWorkingToday) {
                GameManager.State.Employees.MakeCopAbsent(employee);
            }
            // The officer is taken off today's roster if scheduled, and a random other
            // current-shift officer delivers the message on the shift start screen.
            Employee random = GameManager.State.Employees.CurrentShift.FindAll(c => c != employee).GetRandomItem();
            ShiftStartScreen.AddMessageOnShiftScreen(random, string.Format(TextDatabase.Localize("PSIDE0001Message"), employee.FullName),
                delegate (System.Action callback) {
                    // The kill happens only when the shift screen invokes this handler, and the
                    // screen's callback, if any, is invoked after it.
                    employee.Kill();
                    callback?.Invoke();
                }
            );
        }
    }

    public void StartTheDay()
    {
        // No quests are added on the final day, where Day equals NumDays.
        if (GameManager.State.Day == GameParametersDatabase.Instance.NumDays) {
            return;
        }
        AddNormalQuests();
        AddPlatinumQuests();
    }

    private void AddNormalQuests()
    {
        List<SideQuestData> questsForToday = SideQuestDatabase.Instance.GetNormalQuestsForDay(GameManager.State.Day);
        foreach (SideQuestData data in questsForToday) {
            // Chained quests: SIDE0019 is scheduled only after SIDE0018 succeeded and SIDE0020
            // only after SIDE0019 succeeded; nothing in this class resets those flags, so a
            // success counts for later days.
            if (data.Id == "SIDE0019" && !this.Side18IsSuccessful) {
                continue;
            }
            if (data.Id == "SIDE0020" && !this.Side19IsSuccessful) {
                continue;
            }
            SideQuest quest = CreateNormalSideQuest(data);
            DayManager.Instance.ScheduleAssignment(quest);
        }
        // Windows are preloaded whenever the database returned quests, even if the chain checks
        // skipped all of them.
        if (questsForToday.Count > 0) {
            DispatchWindowSingletone<SideQuestDispatchWindow>.PreloadWindow();
            BaseWindowSingleton<SideQuestReportWindow>.PreloadWindow();
        }
    }

    private void AddPlatinumQuests()
    {
        // Includes quests of earlier days, which SchedulePlatinum adds at once.
        List<SideQuestData> questsForToday = SideQuestDatabase.Instance.GetPlatinumQuestsTillThisDay(GameManager.State.Day);
        foreach (SideQuestData data in questsForToday) {
            if (this.PlatinumsDone.Contains(data.Id)) {
                continue;
            }
            SchedulePlatinum(data);
        }
        // The count includes quests already done, so preloading can happen with nothing scheduled.
        if (questsForToday.Count > 0) {
            DispatchWindowSingletone<SideQuestDispatchWindow>.PreloadWindow();
            BaseWindowSingleton<SideQuestReportWindow>.PreloadWindow();
        }
    }

    /// <summary>
    /// Once the shift is finished nothing is scheduled, including reschedules from failure
    /// callbacks. A quest from an earlier day is added at once, while a quest for today goes
    /// through the normal schedule.
    /// </summary>
    private void SchedulePlatinum(SideQuestData data)
    {
        if (GameManager.State.ShiftFinished) {
            return;
        }
        PlatinumSideQuest platinum = CreatePlatinumSideQuest(data);
        if (data.Day != GameManager.State.Day) {
            DayManager.Instance.AddAssignmentInstanly(platinum);
        } else {
            DayManager.Instance.ScheduleAssignment(platinum);
        }
    }

    /// <summary>
    /// Maps an Id to its SideQuest subclass; any other Id gets a plain SideQuest.
    /// </summary>
    private SideQuest CreateNormalSideQuest(SideQuestData data)
    {
        SideQuest quest = null;
        switch (data.Id) {
            case "SIDE0003":
                quest = new SIDE03(data);
                break;
            case "SIDE0004":
                quest = new SIDE04(data);
                break;
            case "SIDE0005":
                quest = new SIDE05(data);
                break;
            case "SIDE0007":
                quest = new SIDE07(data);
                break;
            case "SIDE0009":
                quest = new SIDE09(data);
                break;
            case "SIDE0010":
                quest = new SIDE10(data);
                break;
            case "SIDE0011":
                quest = new SIDE11(data);
                break;
            case "SIDE0013":
                quest = new SIDE13(data);
                break;
            case "SIDE0014":
                quest = new SIDE14(data);
                break;
            case "SIDE0015":
                quest = new SIDE15(data);
                break;
            case "SIDE0016":
                quest = new SIDE16(data);
                break;
            case "SIDE0017":
                quest = new SIDE17(data);
                break;
            case "SIDE0018":
                quest = new SIDE18(data);
                break;
            case "SIDE0019":
                quest = new SIDE19(data);
                break;
            case "SIDE0020":
                quest = new SIDE20(data);
                break;
            default:
                quest = new SideQuest(data);
                break;
        }
        return quest;
    }

    /// <summary>
    /// Each quest gets a callback bound to its own data; an Id without a case returns null.
    /// </summary>
    private PlatinumSideQuest CreatePlatinumSideQuest(SideQuestData data)
    {
        PlatinumSideQuest quest = null;
        switch (data.Id) {
            case "PSIDE0001":
                quest = new PSIDE01(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0002":
                quest = new PSIDE02(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0003":
                quest = new PSIDE03(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0004":
                quest = new PSIDE04(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0005":
                quest = new PSIDE05(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0006":
                quest = new PSIDE06(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0007":
                quest = new PSIDE07(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0008":
                quest = new PSIDE08(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0009":
                quest = new PSIDE09(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0010":
                quest = new PSIDE10(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0011":
                quest = new PSIDE11(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0012":
                quest = new PSIDE12(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0013":
                quest = new PSIDE13(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0014":
                quest = new PSIDE14(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0015":
                quest = new PSIDE15(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0016":
                quest = new PSIDE16(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0017":
                quest = new PSIDE17(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0018":
                quest = new PSIDE18(data, success => PlatinumSideQuestCallback(data, success));
                break;
            case "PSIDE0019":
                quest = new PSIDE19(data, success => PlatinumSideQuestCallback(data, success));
                break;
        }
        return quest;
    }

    /// <summary>
    /// Success records the Id so later days skip it; failure schedules the quest again through
    /// SchedulePlatinum, which does nothing once the shift has ended.
    /// </summary>
    private void PlatinumSideQuestCallback(SideQuestData data, bool success)
    {
        if (success) {
            PlatinumsDone.Add(data.Id);
        } else {
            SchedulePlatinum(data);
        }
    }
}
