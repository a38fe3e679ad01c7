/*
 * Runs a visit to a friend's service: the allocated employees travel to the friend's location, are
 * occupied there for the friend's Duration, and then receive the service's effect.
 * OnOfficersArrivedAtLocation starts the occupation and OnUpdate counts it down while
 * ArrivedAtLocation holds. OnOfficersArrived applies the effect, clears the occupations, marks the
 * friend active again and finishes the call. Every allocated resource is treated as an Employee.
 */
using UnityEngine;

public class FriendAssignment : Assignment
{
    public FriendAssignment(Friend friend)
    {
        Id = friend.Id;
        this.Friend = friend;
        this.Location = new Location(friend.Data.LocationId);
    }

    public override bool TimedOut
    {
        get { return GameManager.State.ShiftFinished; }
    }

    protected override float ExecutionDuration
    {
        get
        {
            // Duration is in game hours; converting it here makes the execution length follow the
            // current day's short or full scale.
            return GameUtilities.GameHoursToSeconds(Friend.Data.Duration);
        }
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

    public int MaxCops
    {
        get { return Friend.Data.MaxCops; }
    }

    public Friend Friend { get; private set; }

    public string FriendName
    {
        get { return Friend.Name; }
    }

    public FriendServices Service
    {
        get { return Friend.Data.Service; }
    }

    protected override void OnOfficersSent()
    {
    }
    
    protected override void OnOfficersArrivedAtLocation()
    {
        foreach (Employee employee in AllocatedResources)
        {
            // Each employee gets the service's occupation, with OccupationDuration taken as the
            // whole-second part of ExecutionDuration. The map cards are refreshed once, after all
            // employees are set.
            employee.Occupation = Friend.Data.Service.GetOccupation();
            employee.OccupationDuration = (int)ExecutionDuration;
            employee.OccupationRemaining = employee.OccupationDuration;
        }        
        MapCardList.Instance.UpdateCards();        
    }

    protected override void OnUpdate(float deltaTime)
    {
        if (ArrivedAtLocation)
        {
            for (int i = 0; i < AllocatedResources.Count; ++i)
            {
                Employee employee = AllocatedResources[i] as Employee;
                // Remaining time falls linearly from Duration to zero as ExecutionTimer runs up to
                // ExecutionDuration.
                employee.OccupationRemaining = (1 - ExecutionTimer / ExecutionDuration) * Friend.Data.Duration;
            }
        }        
    }

    protected override void OnOfficersArrived()
    {
        // A service that trains a characteristic takes precedence over the FRIEND0002 and
        // FRIEND0003 branches below; only one branch runs.
        Characteristics characteristics = Service.GetCharacteristics();
        if (characteristics != Characteristics.None)
        {
            foreach (Employee employee in AllocatedResources)
            {
                // Each employee gains LevelUpProfessionalism and loses 2 energy. Afterwards one
                // point in the service's characteristic is awarded to the whole group.
                employee.Stats.GainProfessionalism(GameParametersDatabase.Instance.LevelUpProfessionalism, false);
                employee.Stats.Energy -= 2;
            }
            BaseWindowSingleton<CopLevelUpWindow>.Instance.AwardPoints(AllocatedResources, characteristics, 1, null);
        }
        else if (Id == "FRIEND0002")
        {
            foreach (Employee cop in AllocatedResources)
            {
                // An old cop falls ill with a 20% chance, but only while UniqueEvent is unset. The
                // flag is set on the first case and saved with the friend, so later cops take the
                // normal branch. Random.Range with ints excludes its upper bound, so the injury
                // lasts 3 or 4 days.
                if (cop.Age == AgeGroups.Old && Random.value < 0.2 && !Friend.UniqueEvent)
                {
                    cop.GetInjured(Random.Range(3, 5));
                    MessageList.Instance.AddNewMessage(Title, cop.FullName, MessageItemTypes.InvestigationArrest, delegate
                    {
                        BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(cop, TextDatabase.Localize("CopPneumoniaMessage"), true, delegate { });
                    }, null);
                    Friend.UniqueEvent = true;
                }
                else
                {
                    // Everyone else is restored to full energy and gains 2 happiness, with a
                    // separate 10% chance of becoming drunk.
                    cop.Stats.Energy = GameParametersDatabase.Instance.EmployeeMaxEnergy;
                    cop.Stats.ChangeHappiness(2);
                    if (Random.value < 0.1)
                    {
                        cop.Stats.MakeDrunk();
                    }
                }
            }
        }
        else if (Id == "FRIEND0003")
        {
            Employee annoyedCop = null;
            // With a 10% chance one random cop is annoyed: they lose 1 happiness and are skipped
            // for the +2 below, though they still lose the stink flag and get full energy.
            if (Random.value < 0.1)
            {
                annoyedCop = AllocatedResources.GetRandomItem() as Employee;
                annoyedCop.Stats.ChangeHappiness(-1);
                MessageList.Instance.AddNewMessage(Title, annoyedCop.FullName, MessageItemTypes.InvestigationArrest, delegate
                {
                    BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(annoyedCop, TextDatabase.Localize("CopAnnoyedSpaMessage"), true, delegate { });
                }, null);
            }

            foreach (Employee cop in AllocatedResources)
            {
                cop.Stats.CopStinks = false;
                cop.Stats.Energy = GameParametersDatabase.Instance.EmployeeMaxEnergy;
                if (annoyedCop != null && cop == annoyedCop)
                {
                    continue;
                }
                cop.Stats.ChangeHappiness(2);
            }
        }

        // Runs for every service, including one with no branch above, so employees are released
        // from the occupation in all cases.
        for (int i = 0; i < AllocatedResources.Count; ++i)
        {
            Employee employee = AllocatedResources[i] as Employee;
            employee.Occupation = EmployeeOccupations.None;
            employee.OccupationRemaining = 0;
        }

        Friend.IsActive = true;
        FinishCall();
    }

    protected override void FailBecauseNoCopsArrived()
    {
        // As in the alcoholism assignment: the friend is freed in every case, but the message is
        // posted only when no officers were sent.
        Friend.IsActive = true;

        if (OfficersSent)
        {
            return;
        }

        MessageList.Instance.AddNewMessage(Title, FriendName, MessageItemTypes.InvestigationArrest, delegate
        {
            BaseWindowSingleton<SimpleMessageWindow>.Instance.Show(Title, FriendName, TextDatabase.Localize("NoOneArrivedToFriend"), delegate { });
        }, null);
    }
}
