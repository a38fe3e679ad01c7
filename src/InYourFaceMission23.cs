/*
 * Follows up on the cop made absent by IYF0021, whose id is copied from that mission and saved in
 * DayOffCopId. On the next shift screen the cop is returned to the current shift. If the first
 * choice was accepted, a fake assignment sent from Accept makes the cop happy forever, and the
 * shift screen shows a closing message. If it was refused, the cop asks for money: paying raises
 * his happiness to 10 and refusing fires him. OnConcludeTheDay flags a unique morning message for
 * the cop while the mission is open after one choice.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// Starts after IYF22.
/// Accept: an assignment is sent that makes the cop from IYF21 happy forever.
/// Refuse: the next shift the cop asks for money; paying tops up the cop's happiness, refusing fires the cop.
/// Depends on: IYF22
/// Depends for: none
/// </summary>
public class InYourFaceMission23 : InYourFaceBase
{
    private string dayOffCopId;

    /// <summary>
    /// Only the id is kept, and DayOffCop resolves the employee from it on each access, so the cop
    /// survives saving without being serialized itself.
    /// </summary>
    public string DayOffCopId { get; set; }

    [XmlIgnore]
    private Employee DayOffCop { 
        get
        {
            return GameManager.State.Employees[DayOffCopId];
        }
    }

    public override void OnShiftScreen()
    {
        if (Choices.Count == 1)
        {
            // The absent cop is added back to the current shift before either branch shows a
            // window.
            GameManager.State.Employees.AddToCurrentShiftInstantly(DayOffCop);
            if (Choices[0] == false)
            {
                Message = TextDatabase.Localize($"{Id}_TEXT2");
                ShiftStartScreen.ScheduleAction(callback =>
                {
                    // The requested amount is the absolute value of the second choice's MoneyYes,
                    // so a negative value in the data still shows as a positive sum. Answering yes
                    // reaches Accept case 2 and answering no reaches Refuse case 2.
                    BaseWindowSingleton<EmployeeConfirmationWindow>.Instance.Show(DayOffCop, Message, Mathf.Abs(Data.Choices[1].MoneyYes), false, accept =>
                    {
                        if (accept == true)
                        {
                            Accept();
                            Message = TextDatabase.Localize($"{Id}_YES2");
                            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(DayOffCop, Message, false, callback);
                        }
                        else
                        {
                            Refuse();
                            Message = TextDatabase.Localize($"{Id}_NO2");
                            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(DayOffCop, Message, false, callback);
                        }
                    });
                });
            }
            else
            {
                Message = TextDatabase.Localize($"{Id}_YES1");
                ShiftStartScreen.ScheduleAction(callback =>
                {
                    BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(DayOffCop, Message, false, () =>
                    {
                        // On the accepted path the mission only ends when the message is closed,
                        // before the shift screen continues.
                        IsDone = true;
                        callback();
                    });
                });
            }
        }
    }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count == 0)
        {
            if (GetAvailableCops().Count == 0)
            {
                callback(false);
                return;
            }
            // get hired cop - IYF21
            List<InYourFaceBase> missions = GameManager.State.InYourFaceMissions.Missions;
            foreach (InYourFaceBase mission in missions)
            {
                if (mission.Id == "IYF0021")
                {
                    // The id is copied from IYF0021's in-memory DayOffCop, so that cop must have
                    // been chosen in the current session.
                    DayOffCopId = (mission as InYourFaceMission21).DayOffCop.Id;
                    break;
                }
            }
            Sender = DayOffCop.FullName;
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            // The window gets no confirm action, and callback(true) is reported as soon as the
            // window is shown.
            ShowConfirmationWindow(1, null);
            callback(true);
        }
    }

    public override void Accept()
    {
        base.Accept();
        switch (Choices.Count)
        {
            case 1:
                var locationId = "LOCATION0043";
                var location = new Location(locationId);
                var assignment = new FakeAssignment(location, () =>
                {
                    // The assignment only acts on success, and a failed assignment has no
                    // follow-up.
                    DayOffCop.Stats.MakeHappyForever();
                }, null);

                // do not send this cop - they are absent
                Employee employee = GetAvailableCops().GetRandomItem();
                if (employee == null)
                {
                    GetCops();
                    employee = CurrentShiftCops.GetRandomItem();
                }
                DayManager.Instance.AddFakeAssignment(assignment, new List<Resource> { employee });
                break;

            case 2:
                // The same absolute amount shown in the request window is spent.
                GameManager.State.Jack.SpendMoney(Mathf.Abs(Data.Choices[1].MoneyYes));
                // +happy
                var points = 10 - DayOffCop.Stats.Happiness;
                DayOffCop.Stats.ChangeHappiness(points);
                IsDone = true;
                break;
        }
    }

    public override void OnConcludeTheDay()
    {
        if (Choices.Count == 1 && !IsDone)
        {
            // The flag is set again at the end of every day until the mission is done.
            DayOffCop.HasUniqueMorningMessage = true;
        }
    }

    public override void Refuse()
    {
        base.Refuse();
        switch (Choices.Count)
        {
            case 1:
                // A first refusal needs no immediate effect, because the money request on the next
                // shift screen handles it.
                break;

            case 2:
                GameManager.State.Employees.FireInstantly(DayOffCop.Id);
                IsDone = true;
                break;
        }
    }
}
