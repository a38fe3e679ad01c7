/*
 * Takes a random male cop from the current shift off duty before any choice is made, then asks the
 * player to act on his message. Accepting sends a different cop on a fake assignment. Success ends
 * the mission, and failure schedules IYF0022 at the current hour. DayOffCop is public so later
 * missions can read it, but it is excluded from XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Starts after Best blend B, day 10 or later.
/// Depends on: None
/// Depends for: #22, #23
/// </summary>
public class InYourFaceMission21 : InYourFaceBase
{
    [XmlIgnore]
    public Employee DayOffCop { get; private set; }

    public override void OnShiftScreen()
    {
        if (Choices.Count > 0)
        {
            return;
        }
        GetCops();
        // The null check that follows covers a shift with no male cops, in which case no one is
        // made absent.
        DayOffCop = CurrentShiftCops.FindAll(cop => cop.Gender == GenderTypes.Male).GetRandomItem();
        if (DayOffCop == null)
        {
            return;
        }
        GameManager.State.Employees.MakeCopAbsent(DayOffCop);
    }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count > 0)
        {
            return;
        }
        // Without available cops or an absent cop the offer cannot proceed, so the mission is
        // marked done without asking.
        if (GetAvailableCops().Count == 0 || DayOffCop == null)
        {
            IsDone = true;
            return;
        }
        Sender = DayOffCop.FullName;
        Message = TextDatabase.Localize($"{Id}_TEXT1");
        ShowConfirmationWindow(1, () =>
        {
            callback(true);
        });
    }

    public override void Accept()
    {
        base.Accept();
        var locationId = "LOCATION0043";
        var location = new Location(locationId);
        var assignment = new FakeAssignment(location, () =>
        {
            IsDone = true;
        }, () =>
        {
            // fails
            var male0022 = InYourFaceDatabase.Instance["IYF0022"];
            GameManager.State.InYourFaceMissions.ScheduleNewMission(male0022, GameManager.State.HoursPassed);
        });

        // do not send this cop - they are absent
        Employee employee = GetAvailableCops().GetRandomItem();
        if (employee == null)
        {
            // When no cop is available, a random current-shift cop is used as a fallback, so the
            // assignment always gets someone if the shift is not empty.
            GetCops();
            employee = CurrentShiftCops.GetRandomItem();
        }
        DayManager.Instance.AddFakeAssignment(assignment, new List<Resource> { employee });
    }

    public override void Refuse()
    {
        base.Refuse();
        IsDone = true;
    }
}
