/*
 * Second leg of the alcoholism cure: it keeps the passenger from CureAlcoholismAssignment at the
 * friend's location for the friend's Duration and shows that time as the employee's occupation. It
 * then rolls the cure and sends them back. The constructor starts the occupation and sets up the
 * return trip, reusing the first leg's travel time.
 */
using UnityEngine;

public class CureAlcoholismSecondAssignment : Assignment
{
    private Friend friend;
    private Employee alcoholic;

    public CureAlcoholismSecondAssignment(CureAlcoholismAssignment cureAssignment)
    {
        friend = cureAssignment.Friend;
        alcoholic = cureAssignment.Passenger;

        alcoholic.Occupation = friend.Data.Service.GetOccupation();
        alcoholic.OccupationDuration = (int)ExecutionDuration;
        alcoholic.OccupationRemaining = alcoholic.OccupationDuration;
        MapCardList.Instance.UpdateCards();

        Location = cureAssignment.Location;
        AllocatedResources.Add(alcoholic);
        InitializeReturnAssignment(cureAssignment.TravelDuration);
    }

    protected override float ExecutionDuration
    {
        get
        {
            // Recomputed on each read, because GameHoursToSeconds depends on the current day.
            return GameUtilities.GameHoursToSeconds(friend.Data.Duration);
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        // Counts down linearly from Duration to zero: with a Duration of 4 and the timer a quarter
        // of the way through, 3 remains.
        alcoholic.OccupationRemaining = (1 - ExecutionTimer / ExecutionDuration) * friend.Data.Duration;
    }

    protected override void OnOfficersArrived()
    {
        alcoholic.Occupation = EmployeeOccupations.None;
        alcoholic.OccupationRemaining = 0;

        // Under 7 days as an alcoholic the cure is certain; from 7 days on it succeeds with a 30%
        // chance. The message below is picked from CuredFromAlcoholism after the roll, not from
        // the roll itself.
        if (alcoholic.Stats.DaysBeingAnAlcoholic < 7 || Random.value < 0.3)
        {
            alcoholic.Stats.CureAlcoholism();
        }

        if (alcoholic.Stats.CuredFromAlcoholism)
        {
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(alcoholic, TextDatabase.Localize("CuredAlcoholismMorningMessage"), true, null);
        }
        else
        {
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(alcoholic, TextDatabase.Localize("DontCuredAlcoholismMorningMessage"), true, null);
        }

        friend.IsActive = true;
        FinishCall();
    }
}
