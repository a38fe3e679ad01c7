using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The assignment of an officer to start an investigation
/// idea.
/// </summary>
public class InvestigationAssignment : Assignment
{
    private InvestigationData data;
    private System.Action<bool> callback;
    private bool accident;

    /// <summary>
    /// Create an investigation assignment for the investigation
    /// </summary>
    /// <param name="data"></param>
    public InvestigationAssignment(InvestigationData data, System.Action<bool> callback = null)
    {
        Id = data.Id;

        Location = new Location(data.LocationId);
        this.data = data;
        // The time is clamped to 0..DayLengthInHours-1 so the assignment always falls within the
        // day.
        this.Time = Mathf.Clamp(GameUtilities.DataTimeToGameTime(data.Time) + Random.Range(0, 1),
            0, GameManager.State.DayLengthInHours - 1);
        this.callback = callback;
    }

    public override Color Color
    {
        get
        {
            return GameParametersDatabase.Instance.InvesigationColor;
        }
    }

    public override bool TimedOut
    {
        get
        {
            return GameManager.State.ShiftFinished;
        }
    }

    public override Sprite Image
    {
        get { return InvestigationDatabase.GetInvestigationImage(data.Id); }
    }

    public override string Title
    {
        get { return TextDatabase.Localize(data.CodeId); }
    }

    public string InvestigationName
    {
        get { return TextDatabase.Localize(data.Id + "_NAME"); }
    }

    public override string Description
    {
        get { return TextDatabase.Localize(Id + "_DESC"); }
    }

    protected override float ExecutionDuration
    {
        get { return 0; }
    }

    public Employee Officer
    {
        get
        {
            if (AllocatedResources.Count == 0) return null;
            return AllocatedResources[0] as Employee;
        }
    }

    protected override void OnOfficersArrived()
    {
        // The officer stays on location until the scheduled message is dismissed, which spends 3
        // energy and sends them back.
        Officer.Stay();
        FinishCall();

        //Inform the caller whether the officer arrived successfully
        if (callback != null)
        {
            // The callback runs before the investigation exists. The Investigation is only created
            // when the player opens the message.
            callback(SuccessfullyArrived);
        }

        MessageList.ScheduleNewMessage(TextDatabase.Localize("Investigation"), Officer.FullName,
            MessageItemTypes.Investigation, () =>
            {
                //Start the investigation, show the preliminary report and then
                //an option to open the investigation.
                var investigation = new Investigation(Id, Officer);
                GameManager.State.Investigations.Add(investigation);

                BaseWindowSingleton<InvestigationPreliminaryReportWindow>.Instance.Show(this, (openInvestigation) =>
                {
                    if (openInvestigation)
                    {
                        BaseWindowSingleton<InvestigationScreen>.Instance.Show(investigation);
                    }
                    GameManager.State.InYourFaceMissions.CheckSpecialConditions();
                });
            }, () =>
            {
                Officer.ConsumeEnergy(3);
                Officer.InvestigationAction = InvestigationActions.None;
                Officer.GoBackInstantly();
            }, GameManager.State.DayLengthInHours);
    }

    /// <summary>
    /// Method called when an employee gat's into an accident on his way to or on the call.
    /// </summary>
    /// <param name="employee"></param>
    public override void OnOfficerGotIntoAccident(Employee employee)
    {
        // The accident flag lets FailBecauseNoCopsArrived requeue the assignment instead of
        // counting it as ignored.
        accident = true;
        base.OnOfficerGotIntoAccident(employee);

        if (!string.IsNullOrEmpty(data.GangId))
        {
            //This is a gang investigation. Set the gang member to not added anymore to investigation only.
            var gang = GameManager.State.Gangs[data.GangId];
            if (gang != null)
            {
                GangMember member = gang.GetInvestigationMember(Id);
                // The gang member is flagged as no longer added, so the investigation can be
                // offered again.
                member.InvestigationAdded = false;
            }
        }
        
    }

    /// <summary>
    /// Fail the call because no cops arrived at all. 
    /// </summary>
    protected override void FailBecauseNoCopsArrived()
    {
        // A requeue needs at least one hour left before the last hour of the day. The new
        // assignment carries no callback.
        if (accident && GameManager.State.HoursPassed < GameManager.State.DayLengthInHours-1)
        {
            // Requeues only when the case has no gang or its gang is not known yet. A known gang
            // goes on to the no-cops bookkeeping below.
            if (string.IsNullOrEmpty(data.GangId) ||
                GameManager.State.Gangs[data.GangId] == null)
            {
                //If the officer got into an accident we will regenerate the assignment
                //as long as there is still a chance and the gang is not known yet.
                DayManager.Instance.AddAssignmentInstanly(new InvestigationAssignment(data));
                return;
            }
        }

        if (!string.IsNullOrEmpty(data.GangId))
        {
            var gang = GameManager.State.Gangs[data.GangId];

            if (gang == null)
            {
                //Start an investigation for the gang. Even though there is no gang it
                //does count as a normal investigation for statistics purposes.
                gang = new Gang();
                gang.Initialize(data.GangId);
                GameManager.State.Gangs.StartInvestigation(gang, false);
                GameManager.State.DayStats.InvestigationsIgnored++;
            }
                
            //Inform the gang member that there was no cops 
            GangMember member = gang.GetInvestigationMember(Id);
            if (member != null)
            {
                member.NoCopsArrived++;
            }
            GameManager.State.InYourFaceMissions.CheckSpecialConditions();
        }
        else
        {
            GameManager.State.DayStats.InvestigationsIgnored++;
        }
    }
}
