/// <summary>
/// Silver side quest that keeps its base duration only when every sent officer has Intelligence 3,
/// checked once when officers are sent; an empty list also passes. Otherwise it lasts until half an
/// hour before the day ends, measured on reaching the location: a 20-hour day with 12 hours passed
/// gives 7.5 game hours in seconds. Its arrival handler does not call the base one; it finishes the
/// call, computes the result and queues a message whose report window, on success, shows a popup
/// and unlocks the additional action.
/// </summary>
public class SIDE20 : SideQuest
{
    private float halfAnHourBeforeTheEndOfTheDayInSeconds;
    private bool HaveIntelligence;

    public SIDE20(SideQuestData data) : base(data)
    {
        IsSilver = true;
    }

    protected override float ExecutionDuration
    {
        get {
            if (HaveIntelligence) {
                return base.ExecutionDuration;
            }
            return this.halfAnHourBeforeTheEndOfTheDayInSeconds;
        }
    }

    protected override void OnOfficersArrivedAtLocation()
    {
        this.halfAnHourBeforeTheEndOfTheDayInSeconds = GameUtilities.GameHoursToSeconds(GameManager.State.DayLengthInHours - GameManager.State.HoursPassed - 0.5f);
        base.OnOfficersArrivedAtLocation();
    }

    protected override void OnOfficersSent()
    {
        base.OnOfficersSent();
        this.HaveIntelligence = AllCopsHaveIntelligence();
    }

    private bool AllCopsHaveIntelligence()
    {
        System.Collections.Generic.List<Employee> sortedEmployeeList = GetSortedEmployeeList(true);
        foreach (Employee copEmployee in sortedEmployeeList) {
            if (copEmployee.Stats[Characteristics.Intelligence] != 3) {
                return false;
            }
        }
        return true;
    }

    protected override void OnOfficersArrived()
    {
        FinishCall();
        CalculateTheResult();
        MessageList.Instance.AddNewMessage(this.Location.Name, this.Name, MessageType, delegate () {
            BaseWindowSingleton<SideQuestReportWindow>.Instance.Show(this, delegate () {
                if (IsSuccessfull) {
                    string title = TextDatabase.Localize(Id + "_PopupTitle");
                    string message = TextDatabase.Localize(Id + "_PopupMessage");
                    BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, null, message, AssetCategory.SideQuests, Id + "_MESSAGE", null, MessageItemTypes.SideQuest, null, null);
                    GameManager.State.SideQuests.IsAdditionalActionUnlocked = true;
                }
            });
        }, null);
    }
}
