/*
 * Provides the map assignment for an assault's special objective; Assault.SpawnObjective creates
 * it and sends it to the assault's location. It times out once the shift ends or the objective is
 * done. When execution ends, MetConditions picks the outcome by assault id: WINTERNIGHTS needs
 * night, TIEASSAULT needs the loot item checked in TrySendCops, and any other id succeeds. On
 * success the objective is marked completed once the message is closed; on failure the respawning
 * callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AssaultObjectiveAssignment : Assignment
{
    private const string TieAssignmentLoot = "LOOT_ARMAGNAC";
    private float executionDuration;
    private Assault assault;
    private Action failureCallback;
    private bool canSend;
    private bool tieAssaultIsSuccessful;
    
    public AssaultObjectiveAssignment(Assault assault, Action failureCallback)
    {
        this.failureCallback = failureCallback;
        this.assault = assault;
        Location = new Location(assault.LocationId);
    }
    
    public override bool TimedOut => GameManager.State.ShiftFinished || assault.SpecialObjectiveCompleted;

    public override string Title => assault.Title;

    public override string Description => AssaultDatabase.GetObjectiveDescription(assault.Id);

    public override Sprite Image => AssaultDatabase.GetSpecialObjectiveImage(assault.Id);

    protected override float ExecutionDuration => this.executionDuration;

    /// <summary>
    /// For TIEASSAULT in daytime, execution lasts until night starts, e.g. night at 20 and the
    /// clock at 17 gives three game hours, but never less than the normal call duration.
    /// </summary>
    protected override void OnOfficersArrivedAtLocation()
    {
        if (assault.Id == "TIEASSAULT")
        {
            if (GameManager.State.IsDay)
            {
                executionDuration = GameUtilities.GameHoursToSeconds(GameParametersDatabase.Instance.NightStartHour -
                                                                     (GameManager.State.DayStartHour +
                                                                      GameManager.State.HoursPassed));

                if (executionDuration > GameParametersDatabase.Instance.CallExecutionDuration) return;
            }
        }
        
        // Reached for every other assault, at night, or when the time left until nightfall is no
        // longer than the normal duration.
        this.executionDuration = GameParametersDatabase.Instance.CallExecutionDuration;
    }

    /// <summary>
    /// The outcome is applied to the first allocated officer before any message appears. FinishCall
    /// runs right away, while SpecialObjectiveCompleted is set only after the success message is
    /// closed.
    /// </summary>
    protected override void OnOfficersArrived()
    {
        var metConditions = MetConditions();

        CalculateSpecialResults(metConditions);

        if (!metConditions)
        {
            EmployeeMessageWindow.Instance.Show(AllocatedResources[0] as Employee, AssaultDatabase.GetObjectiveFailMessage(assault.Id), true, failureCallback);                    
        }
        else
        {
            EmployeeMessageWindow.Instance.Show(AllocatedResources[0] as Employee, AssaultDatabase.GetObjectiveSuccessMessage(assault.Id), true, () =>
            {
                assault.SpecialObjectiveCompleted = true;
                if(!GameManager.State.ShiftFinished)
                    AssaultScreen.Instance.Show(assault, null);
            });
        }

        FinishCall();
    }

    private void CalculateSpecialResults(bool isSuccessfull)
    {
        if (assault.Id == "TIEASSAULT")
        {
            var cop = AllocatedResources[0] as Employee;
            if (isSuccessfull)
            {
                cop.Stats.MakeAlcoholic();
                // Subtracting energy minus 1 leaves energy at exactly 1, e.g. 4 - (4 - 1) = 1.
                cop.Stats.Energy -= (cop.Stats.Energy - 1);
            }
            else
            {
                cop.Stats.ChangeHappiness(-1);
            }
        }
    }
    
    private bool MetConditions()
    {
        if (assault.Id == "WINTERNIGHTS")
        {
            return !GameManager.State.IsDay;
        }

        if (assault.Id == "TIEASSAULT")
        {
            return tieAssaultIsSuccessful;
        }
            
        return true;
    }
    
    /// <summary>
    /// Returns whether the cops may be sent now. For TIEASSAULT without the loot item, the first
    /// attempt shows a confirmation and returns false; accepting sets canSend and calls
    /// sendCallback, and later attempts return true. Holding the loot item consumes it and makes
    /// the objective count as a success.
    /// </summary>
    public bool TrySendCops(Action sendCallback, List<Resource> cops)
    {
        if (assault.Id == "TIEASSAULT")
        {
            var hasAssignment = GameManager.State.Loot.Contains(TieAssignmentLoot);
            if (!canSend && !hasAssignment)
            {
                var title = TextDatabase.Localize("PSideConfirmationTitle");
                var message = string.Format(TextDatabase.Localize("PSideConfirmationText"),  (cops[0] as Employee).FullName);
                
                ConfirmationWindow.Instance.Show(title, message, accept =>
                {
                    if (accept)
                    {
                        this.canSend = true;
                        sendCallback();
                    }
                });
            }
            else
            {
                this.canSend = true;
                if (hasAssignment)
                {
                    GameManager.State.Loot.Remove(TieAssignmentLoot);
                    tieAssaultIsSuccessful = true;
                }
            }
        }
        else
        {
            this.canSend = true;
        }

        return canSend;
    }

    protected override void FailBecauseNoCopsArrived()
    {
        failureCallback();
    }
}
