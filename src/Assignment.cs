/*
 * Models a call on the map that officers and other resources are sent to. Update drives it through
 * phases each frame. It waits until it is sent or times out, then travels out while TravelTimer
 * rises to TravelDuration, then executes at the location until ExecutionTimer reaches
 * ExecutionDuration. Once FinishCall has run, it travels back while TravelTimer falls to 0, at
 * which point IsDone is set. Subclasses react through the virtual On… hooks and must call
 * FinishCall themselves, since the return trip starts only after it runs. When a location exists,
 * a route planner mirrors travel progress on the map.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Assignment
{
    private SingleRoutePlanner routePlanner;

    public Assignment()
    {
        AllocatedResources = new List<Resource>();
    }

    public string Id { get; set; }

    public virtual string Title => TextDatabase.Localize(Id + "_TITLE");

    public virtual string Description => TextDatabase.Localize(Id + "_DESC");

    public virtual Sprite Image => null;

    public virtual float Time { get; set; }

    protected virtual float ExecutionDuration => GameParametersDatabase.Instance.CallExecutionDuration;

    [XmlIgnore] 
    public Location Location { get; set; }
    
    public virtual Color Color => Color.white;

    public virtual Color TextColor => Color.white;

    public virtual bool IsCritical => false;

    [XmlIgnore]
    public List<Resource> AllocatedResources { get; private set; }

    public bool OfficersSent { get; private set; } = false;

    public bool ArrivedAtLocation { get; private set; } = false;

    public float ExecutionTimer { get; private set; } = 0f;
    
    public bool GoingBack { get; private set; } = false;

    public float TravelTimer { get; private set; } = 0f;

    public float TravelDuration { get; private set; } = 0f;

    public bool OfficersArrived { get; private set; } = false;

    public bool SuccessfullyArrived { get; private set; } = false;

    public bool IsCallFinished { get; private set; } = false;
    
    public bool CallFailedWithNoCops { get; set; }

    public bool OfficersCameBack { get; private set; } = false;

    public bool IsDone { get; private set; } = false;

    public virtual bool TimedOut => false;

    public virtual bool ShouldRemoveCall => TimedOut;

    /// <summary>
    /// The route is set up first so TravelDuration is known before the resources are dispatched.
    /// Timers and flags are reset so the assignment can be sent again. The route starts only after
    /// OnOfficersSent has run.
    /// </summary>
    public virtual void SendOfficers(List<Resource> resources)
    {
        InitializeNavigation();
        
        this.AllocatedResources.Clear();
        this.AllocatedResources.AddRange(resources);

        OfficersSent = true;
        IsCallFinished = false;
        SuccessfullyArrived = false;
        TravelTimer = 0f;
        ExecutionTimer = 0f;
        
        foreach (var resource in resources)
        {
            resource.SendToCall(this, CanDieOnTheRoad(resource));
        }

        OnOfficersSent();
        
        if (routePlanner != null)
        {
            routePlanner.Start();
        }
    }

    /// <summary>
    /// Rebuilds the planner and restores its progress from the timers: halfway out gives a fill of
    /// 0.5, and the planner switches to the return leg when GoingBack is set. No route is built
    /// once the assignment is done or when it has no location.
    /// </summary>
    public void ReInitializeRoute()
    {
        routePlanner = null;
        
        if (IsDone) return;
        
        InitializeNavigation();
        
        if (routePlanner == null) return;
        
        routePlanner.SetFill(TravelTimer / TravelDuration);

        if (GoingBack)
        {
            routePlanner.GoBack();
        }
        
        routePlanner.Start();
    }

    /// <summary>
    /// The officer leaves this call, and an injured officer stays where it is.
    /// </summary>
    public virtual void OnOfficerGotIntoAccident(Employee employee)
    {
        AllocatedResources.Remove(employee);
        
        if (employee.Injured)
        {
            employee.Stay();
        }

        // If none policemen remained, snitches are not counted
        if (AllocatedResources.Count <= 1)
        {
            // Stays true only when no remaining resource is an Employee. Such a call is failed and
            // closed at once, and setting OfficersArrived keeps the outbound timers from
            // advancing.
            var anyPoliceman = true;
            foreach (var resource in AllocatedResources)
            {
                if (resource is Employee)
                {
                    anyPoliceman = false;
                    break;
                }
            }

            if (anyPoliceman)
            {
                OfficersArrived = true;
                CallFailedWithNoCops = true;
                FinishCall();
                FailBecauseNoCopsArrived();
            }
        }
    }
    
    /// <summary>
    /// Travel advances before OnUpdate. A call that was never sent and has timed out is failed and
    /// ends this update. OnUpdate stops being called once the call is finished.
    /// </summary>
    public void Update(float deltaTime)
    {
        if (IsDone) return;
        
        if (OfficersSent)
        {
            UpdateTravel(deltaTime);
        }
        else
        {
            if (TimedOut)
            {
                CallFailedWithNoCops = true;
                this.FinishCall();
                FailBecauseNoCopsArrived();
                return;
            }
        }

        if (!IsCallFinished)
        {
            OnUpdate(deltaTime);
        }
    }
    
    /// <summary>
    /// Handles three phases: outbound while OfficersArrived is false, waiting at the location for
    /// FinishCall, and the return leg. In the frame that reaches the location, the travel timer is
    /// clamped, OnOfficersArrivedAtLocation fires once, and execution time starts counting. For
    /// example, with a travel time of 10, a timer at 9.8 and a step of 0.5, the timer becomes 10
    /// and ExecutionTimer gains 0.5 in that same frame.
    /// </summary>
    private void UpdateTravel(float deltaTime)
    {
        if (!OfficersArrived)
        {
            TravelTimer += deltaTime;

            if (TravelTimer >= TravelDuration)
            {
                TravelTimer = TravelDuration;

                if (!ArrivedAtLocation)
                {
                    ArrivedAtLocation = true;
                    OnOfficersArrivedAtLocation();
                }
                
                ExecutionTimer += deltaTime;

                if (routePlanner != null)
                {
                    routePlanner.Blink();
                }
                
                if (ExecutionTimer >= ExecutionDuration)
                {
                    ExecutionTimer = ExecutionDuration;
                    OfficersArrived = true;

                    // A subclass can block the arrival hook, but OfficersArrived is still set, so
                    // the outbound phase ends either way.
                    var isConsistent = CheckConsistencyBeforeOfficersArrived();
                    if (isConsistent)
                    {
                        OnOfficersArrived();
                    }
                }
            }
        }
        else if (!IsCallFinished)
        {
            if (routePlanner != null)
            {
                routePlanner.Blink();
            }
        }
        else
        {
            // The return leg reuses TravelTimer and counts it down to 0.
            TravelTimer -= deltaTime;
            if (TravelTimer <= 0f)
            {
                TravelTimer = 0f;
                IsDone = true;
                OfficersCameBack = true;
                OnOfficersCameBack();
            }
            else
            {
                OnOfficersGoingBack();
            }
        }

        for (int i = 0; i < AllocatedResources.Count; i++)
        {
            AllocatedResources[i].UpdateTheCall(this);
        }
        
        if (routePlanner != null)
        {
            routePlanner.SetFill(TravelTimer / TravelDuration);
        }
    }

    /// <summary>
    /// Puts the assignment into a sent state with the timer at the full travel time and
    /// ArrivedAtLocation set, so OnOfficersArrivedAtLocation does not fire again. The route is then
    /// rebuilt from those values.
    /// </summary>
    protected void InitializeReturnAssignment(float travelDuration)
    {        
        OfficersSent = true;
        ArrivedAtLocation = true;
        TravelDuration = travelDuration;
        TravelTimer = travelDuration;
        ExecutionTimer = 0f;
        
        ReInitializeRoute();
    }

    protected virtual bool CanDieOnTheRoad(Resource resource)
    {
        return true;
    }
    
    protected virtual void OnUpdate(float deltaTime) {}
    
    protected virtual void OnOfficersSent() {}
    
    protected virtual void OnOfficersArrivedAtLocation() {}
    
    protected virtual bool CheckConsistencyBeforeOfficersArrived()
    {
        return true;
    }
    
    protected virtual void OnOfficersArrived() {}
    
    protected virtual void FailBecauseNoCopsArrived() {}

    /// <summary>
    /// Each officer's assignment count goes up by one. A Mumbler officer then has a chance of 10%
    /// per carried item (3 items give 30%) of losing a random item and posting a message about it,
    /// up to six such messages per cop.
    /// </summary>
    protected virtual void OnOfficersCameBack()
    {
        foreach (var resource in AllocatedResources)
        {
            if (resource.Type != ResourceTypes.Officer) continue;
            
            var cop = resource as Employee;
            cop.AssignmentsToday++;
        }

        foreach (var resource in AllocatedResources)
        {
            if (resource.Type != ResourceTypes.Officer) continue;
            
            var cop = resource as Employee;
            if (cop.CharacterPreset == (int)CharacterPresets.Mumbler)
            {
                var randomShow = UnityEngine.Random.value < 0.1f * cop.Items.Count;
                if (randomShow && cop.CharacterMessagesShown < 6)
                {
                    var item = cop.Items.GetRandomItem();
                    cop.CharacterMessagesShown++;
                    var message = cop.CharacterPresetMessage(cop.CharacterMessagesShown, item.GetName());

                    MessageList.Instance.AddNewMessage(cop.FullName, string.Empty, MessageItemTypes.Generic, () =>
                        {
                            EmployeeMessageWindow.Instance.Show(cop, message, true);
                        }, null);
                    
                    cop.Items.Remove(item);
                }
            }
        }
    }
    
    protected virtual void OnOfficersGoingBack() {}

    /// <summary>
    /// SuccessfullyArrived is the inverse of CallFailedWithNoCops, so that flag must be set before
    /// this call. Snipers are notified. Resources staying on the call, dead employees and injured
    /// ones (who stay) do not go back, and forced workers are sent home first. If nothing is going
    /// back, the route finishes and IsDone is set at once; otherwise the return leg begins.
    /// </summary>
    protected void FinishCall()
    {
        IsCallFinished = true;
        SuccessfullyArrived = !CallFailedWithNoCops;

        GoingBack = false;
        
        foreach (var resource in AllocatedResources)
        {
            if (resource.Type == ResourceTypes.Sniper)
            {
                (resource as Sniper).OnFinsihCall();
            }

            if (resource.IsStayingOnCall) continue;

            var employee = resource as Employee;
            if (employee != null && employee.IsDead) continue;

            if (employee != null && employee.Injured)
            {
                employee.Stay();
                continue;
            }

            if (employee != null && employee.ForcedToWork)
            {
                GameManager.State.Employees.ForceSendHome(employee);
            }

            resource.GoBack();

            if (resource.IsGoingBack)
            {
                GoingBack = true;
            }
        }

        if (routePlanner != null)
        {
            if (GoingBack)
            {
                routePlanner.GoBack();    
            }
            else
            {
                routePlanner.Finish();
            }
        }

        if (!GoingBack)
        {
            IsDone = true;
        }
        
        MapCardList.Instance.UpdateCards();
    }
    
    /// <summary>
    /// Collects the living employees among the resources, optionally only those on today's shift,
    /// sorted by Employee's own ordering.
    /// </summary>
    protected List<Employee> GetSortedEmployeeList(bool onlyFromThisShift)
    {
        var list = new List<Employee>();
        
        foreach (var resource in AllocatedResources)
        {
            var cop = resource as Employee;
            if (cop == null || cop.IsDead) continue;

            if (onlyFromThisShift)
            {
                if(!cop.IsWorkingToday) continue;
            }
            
            list.Add(cop);
        }

        list.Sort();

        return list;
    }
    
    /// <summary>
    /// Picks at random among the living employees in AllocatedResources.
    /// </summary>
    protected Employee GetRamdomCop()
    {
        var list = new List<Employee>();

        foreach (var resource in AllocatedResources)
        {
            var cop = resource as Employee;
            if (cop == null || cop.IsDead) continue;

            list.Add(cop);
        }

        return list.GetRandomItem();
    }

    /// <summary>
    /// Without a location, no route planner is created and travel takes a fixed 10; otherwise the
    /// planner supplies the duration.
    /// </summary>
    private void InitializeNavigation()
    {
        if (Location == null)
        {
            TravelDuration = 10f;
            return;
        }
        
        routePlanner = MapRoutePlanner.GetRoutePlanner(this);
        routePlanner.SetGoal(Location.Position, onCanvas: false);
        TravelDuration = routePlanner.TravelDuration;
    }
}
