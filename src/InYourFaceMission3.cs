/*
 * A random male cop from the current shift sends an offer, and his id is stored so the employee
 * can be looked up later. On the next shift screen after accepting, the mission ends and another
 * eligible male cop is chosen. With a 25% chance he gains a Speed point; otherwise he is injured
 * and made absent if he works today. The message comes from the sender, or from a random remaining
 * cop if the sender has died. Refusing costs every current-shift male cop two happiness.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

/// <summary>
/// Starts immediately.
/// Depends on: None.
/// Depends for: None.
/// </summary>
public class InYourFaceMission3 : InYourFaceBase
{
    public string SenderCopId { get; set; }

    [XmlIgnore]
    public Employee SenderCop
    {
        // The employee is resolved from the stored id on every access.
        get { return GameManager.State.Employees[SenderCopId]; }
    }

    public override void OnShiftScreen()
    {
        if (Choices.Count == 1)
        {
            // The mission is marked done before any of the early returns, so a shift with no
            // eligible cop simply ends it.
            IsDone = true;
            List<Employee> cops = GetMaleCops();
            // remove sender
            cops.Remove(SenderCop);
            // remove cops unfit for the next task
            cops.RemoveAll(c => c.Stats.Speed == 3 || c.IsDead || c.IsFired);
            Employee chosenCop = cops.PopRandomItem();
            if (chosenCop == null)
            {
                return;
            }
            Employee sender = SenderCop;
            if (SenderCop.IsDead)
            {
                // The replacement sender comes from the same filtered list after the chosen cop
                // has been taken.
                sender = cops.PopRandomItem();
            }
            if (sender == null)
            {
                return;
            }
            // UnityEngine.Random.value below 0.25 leads to the level-up branch, which happens
            // about one time in four.
            bool levelUp = UnityEngine.Random.value < 0.25f;
            if (levelUp)
            {
                Message = string.Format(TextDatabase.Localize($"{Id}_YES1_1"), chosenCop.FullName);
                ShiftStartScreen.AddMessageOnShiftScreen(sender, Message, callback =>
                {
                    BaseWindowSingleton<CopLevelUpWindow>.Instance.AwardPoints(chosenCop, Characteristics.Speed, 1, callback);
                });
            }
            else
            {
                if (chosenCop.IsWorkingToday)
                {
                    // The cop is only made absent when working today, and the 5-point injury is
                    // applied once the message is closed.
                    GameManager.State.Employees.MakeCopAbsent(chosenCop);
                }
                Message = string.Format(TextDatabase.Localize($"{Id}_YES1_2"), chosenCop.FullName);
                ShiftStartScreen.AddMessageOnShiftScreen(sender, Message, callback =>
                {
                    chosenCop.GetInjured(5);
                    callback();
                });
            }
        }
    }

    public override void OnMapUpdate(Action<bool> callback)
    {
        if (Choices.Count == 0)
        {
            // Without a male cop on the current shift there is no sender, so the offer is skipped
            // by reporting false.
            Employee sender = GetMaleCops().GetRandomItem();
            if (sender == null)
            {
                callback(false);
                return;
            }
            SenderCopId = sender.Id;
            Sender = SenderCop.FullName;
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            ShowConfirmationWindow(1, () =>
            {
                callback(true);
            });
        }
    }

    public override void Refuse()
    {
        base.Refuse();
        List<Employee> cops = GetMaleCops();
        foreach (var cop in cops)
        {
            cop.Stats.ChangeHappiness(-2);
        }
        IsDone = true;
    }

    /// <summary>
    /// Refreshes the current shift through GetCops and then keeps only the male cops.
    /// </summary>
    private List<Employee> GetMaleCops()
    {
        GetCops();
        List<Employee> cops = CurrentShiftCops.FindAll(cop => cop.Gender == GenderTypes.Male);
        return cops;
    }
}
