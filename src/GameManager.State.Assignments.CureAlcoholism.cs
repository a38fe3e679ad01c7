/*
 * First leg of a two-step friend service: a driver and a passenger travel to the friend's
 * location. On arrival the passenger is handed to a new CureAlcoholismSecondAssignment, which
 * keeps them there for the friend's Duration and then rolls the cure, while this assignment
 * finishes. A road accident here harms both riders.
 */
using UnityEngine;

public class CureAlcoholismAssignment : Assignment
{
    public CureAlcoholismAssignment(Friend friend)
    {
        Id = friend.Id;
        this.Friend = friend;
        this.Location = new Location(friend.Data.LocationId);
    }

    /// <summary>
    /// Zero because this leg does no work at the location; the stay is timed by
    /// CureAlcoholismSecondAssignment from the friend's Duration.
    /// </summary>
    protected override float ExecutionDuration
    {
        get { return 0; }
    }

    public override bool TimedOut
    {
        get { return GameManager.State.ShiftFinished; }
    }

    public override string Title
    {
        get { return Friend.ServiceName; }
    }

    public override Sprite Image
    {
        get { return FriendDatabase.GetServiceImage(Id); }
    }

    public override string Description
    {
        get { return FriendDatabase.Instance.GetDispatchDescription(Id); }
    }

    public Friend Friend { get; private set; }
    public Employee Driver { get; internal set; }
    public Employee Passenger { get; internal set; }

    protected override void OnOfficersSent()
    {
    }

    /// <summary>
    /// The passenger gets the same outcome as the employee passed in: killed if that employee died,
    /// otherwise injured for the same InjuredDays. The base handling then also runs for the
    /// passenger.
    /// </summary>
    public override void OnOfficerGotIntoAccident(Employee employee)
    {
        base.OnOfficerGotIntoAccident(employee);

        if (employee.IsDead)
        {
            Passenger.Kill();
        }
        else
        {
            Passenger.GetInjured(employee.InjuredDays);
        }

        base.OnOfficerGotIntoAccident(Passenger);
    }

    /// <summary>
    /// Only the driver can die on the road; the passenger's fate comes from
    /// OnOfficerGotIntoAccident instead.
    /// </summary>
    protected override bool CanDieOnTheRoad(Resource resource)
    {
        return resource == Driver;
    }

    protected override void OnOfficersArrived()
    {
        // The passenger leaves this assignment's resources and joins the second assignment's, so
        // only the driver stays allocated here.
        AllocatedResources.Remove(Passenger);

        // The second assignment reads this one's Friend, Passenger, Location and TravelDuration in
        // its constructor.
        CureAlcoholismSecondAssignment secondAssignment = new CureAlcoholismSecondAssignment(this);
        DayManager.Instance.AddAssignmentForUpdate(secondAssignment);

        FinishCall();
    }

    protected override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
    }

    protected override void FailBecauseNoCopsArrived()
    {
        // The friend becomes available again in every case; the no-show message is posted only
        // when no officers were sent at all.
        Friend.IsActive = true;

        if (OfficersSent)
        {
            return;
        }

        MessageList.Instance.AddNewMessage(Title, Friend.Name, MessageItemTypes.InvestigationArrest, delegate
        {
            BaseWindowSingleton<SimpleMessageWindow>.Instance.Show(Title, Friend.Name, TextDatabase.Localize("NoOneArrivedToFriend"), delegate { });
        }, null);
    }
}
