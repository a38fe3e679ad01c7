using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// Starts after "No cop left behind", day 11 or later.
/// - Accept: on success the cop from IYF21 gets +2 happiness; on failure IYF23 is scheduled.
/// - Refuse: the cop from IYF21 gets -2 happiness.
/// Depends on: IYF21
/// Depends for: #23
/// </summary>
public class InYourFaceMission22 : InYourFaceBase
{
    private string dayOffCopId;

    [XmlIgnore]
    private Employee DayOffCop { get; set; }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count > 0)
        {
            return;
        }
        if (GetAvailableCops().Count == 0)
        {
            callback(false);
            return;
        }
        // get hired cop - IYF21
        List<InYourFaceBase> missions = GameManager.State.InYourFaceMissions.Missions;
        foreach (InYourFaceBase mission in missions)
        {
            // Reads the cop straight from the IYF21 instance; it is null if that field was not
            // set, as after a load.
            if (mission.Id == "IYF0021")
            {
                DayOffCop = (mission as InYourFaceMission21).DayOffCop;
                break;
            }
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
        var locationId = "LOCATION0029";
        var location = new Location(locationId);
        var assignment = new FakeAssignment(location, () =>
        {
            DayOffCop.Stats.ChangeHappiness(2);
            IsDone = true;
        }, () =>
        {
            // fails
            var male0023 = InYourFaceDatabase.Instance["IYF0023"];
            GameManager.State.InYourFaceMissions.ScheduleNewMission(male0023, GameManager.State.HoursPassed);
        });

        // do not send this cop - they are absent
        Employee employee = GetAvailableCops().GetRandomItem();
        if (employee == null)
        {
            GetCops();
            employee = CurrentShiftCops.GetRandomItem();
        }
        DayManager.Instance.AddFakeAssignment(assignment, new List<Resource> { employee });
    }

    public override void Refuse()
    {
        base.Refuse();
        // Refusing costs the IYF21 cop two happiness.
        DayOffCop.Stats.ChangeHappiness(-2);
        IsDone = true;
    }
}
