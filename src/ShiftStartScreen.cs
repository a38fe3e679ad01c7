/*
 * Start-of-shift sequence. Other code queues officer messages, loyalty-change notices and callback
 * actions into static lists, and the Start coroutine plays them one at a time before opening the
 * shift inventory screen. Each queued action receives a completion callback, and the sequence
 * waits until that callback is called; a null entry counts as already finished. After each
 * scheduled action, day-off request and message, any loyalty changes collected in the meantime are
 * shown. On the final day the delay and all messages are skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShiftStartScreen : MonoBehaviour
{
    public static bool IsVisible { get; private set; }

    /// <summary>
    /// These lists are static, so they persist across scenes. They are cleared after playback, or
    /// by CleanUp on game over.
    /// </summary>
    static List<Employee> loyalityChangeEmployees = new List<Employee>();
    /// <summary>
    /// senders, messages and actions are parallel lists matched by index; AddMessageOnShiftScreen
    /// adds to all three, so they stay the same length.
    /// </summary>
    static List<Employee> senders = new List<Employee>();
    static List<string> messages = new List<string>();
    static List<Action<Action>> actions = new List<Action<Action>>();

    static List<Action<Action>> scheduledActionsFirst = new List<Action<Action>>();
    static List<Action<Action>> scheduledActions = new List<Action<Action>>();

    static ShiftStartScreen()
    {
        GameManager.OnGameOver += CleanUp;
    }

    IEnumerator Start()
    {
        // Loads the inventory window ahead of time so it is ready to show once the messages end.
        BaseWindowSingleton<ShiftInventoryScreen>.PreloadWindow();

        if (GameManager.State.Day != GameParametersDatabase.Instance.NumDays)
            yield return new WaitForSeconds(2.0f);

        IsVisible = true;

        if (GameManager.State.Day != GameParametersDatabase.Instance.NumDays)
            yield return DoMessages();

        IsVisible = false;

        // Puts the shift in the employees' natural order before the inventory screen builds its
        // cards.
        GameManager.State.Employees.CurrentShift.Sort();

        BaseWindowSingleton<ShiftInventoryScreen>.Instance.Show();
    }

    IEnumerator DoMessages()
    {
        // Start of game messages

        bool waiting = false;

        for (int i = 0; i < scheduledActionsFirst.Count; i++)
        {
            waiting = true;

            if (scheduledActionsFirst[i] != null)
                scheduledActionsFirst[i].Invoke(()=>
                {
                    waiting = false;
                });
            else
                waiting = false;

            // The flag is set before the action is invoked, so an action that completes
            // synchronously clears it and WaitWhile returns at once.
            yield return new WaitWhile(() => waiting);

            yield return ShowLoyaltyChanges();
        }

        scheduledActionsFirst.Clear();

        // Absent employees
        foreach (Employee employee in GameManager.State.Employees.AbsentEmployees)
        {
            waiting = true;
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(employee, string.Format(TextDatabase.Localize("EmployeeAbsentMessage"), employee.Surname), false, () => { waiting = false; });
            yield return new WaitWhile(() => waiting);
        }

        // Healed employees
        foreach (Employee employee in GameManager.State.Employees.CurrentShift)
        {
            if (!employee.HealedFromInjury)
                continue;

            waiting = true;
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(employee, TextDatabase.Localize("EmployeeHealedMessage"), false, () => { waiting = false; });
            yield return new WaitWhile(() => waiting);

        }

        // Drunk employees
        foreach (Employee employee in GameManager.State.Employees.CurrentShift)
        {
            if (!employee.Stats.IsDrunk)
                continue;

            // A just-healed officer has already had the healed message, so the drunk message is
            // skipped for them.
            if (employee.HealedFromInjury)
                continue;

            waiting = true;
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(employee, TextDatabase.Localize("EmployeeDrunkMessage"), false, () => { waiting = false; });
            yield return new WaitWhile(() => waiting);
        }

        // Requesting time off employees
        for (int i = 0; i < GameManager.State.Employees.CurrentShift.Count; i++)
        {
            Employee employee = GameManager.State.Employees.CurrentShift[i];

            // Zero means no day-off request; SendHome may remove the officer from CurrentShift, and
            // the index then steps back so that the next officer is still asked.
            if (employee.DayOffReasonIndex == 0)
                continue;

            waiting = true;
            BaseWindowSingleton<DayOffWindow>.Instance.Show(employee, (accept) =>
            {
                if (accept)
                    GameManager.State.Employees.SendHome(employee);
                else
                    employee.DenyGoingHome();

                waiting = false;
            });

            yield return new WaitWhile(() => waiting);

            if (!GameManager.State.Employees.CurrentShift.Contains(employee))
                i--;

            // Wait for loyalty messages
            yield return ShowLoyaltyChanges();
        }

        // Rest of messages
        for (int i = 0; i < senders.Count; i++)
        {
            waiting = true;
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(senders[i], messages[i], false, () =>
            {
                // i is read only when the message window calls back. The loop is paused on waiting
                // until then, so i still points at the same entry.
                if (actions[i] != null)
                    actions[i].Invoke(() =>
                    {
                        waiting = false;
                    });
                else
                    waiting = false;
                       
            });
            yield return new WaitWhile(() => waiting);

            // Wait for loyalty messages

            yield return ShowLoyaltyChanges();
        }

        // The loops re-read Count on each pass, so entries queued while the sequence is playing
        // are still shown before the lists are cleared.
        senders.Clear();
        messages.Clear();
        actions.Clear();

        
        for (int i = 0; i < scheduledActions.Count; i++)
        {
            waiting = true;

            if (scheduledActions[i] != null)
                scheduledActions[i].Invoke(() =>
                {
                    waiting = false;
                });
            else
                waiting = false;

            yield return new WaitWhile(() => waiting);

            yield return ShowLoyaltyChanges();
        }

        scheduledActions.Clear();
    }

    IEnumerator ShowLoyaltyChanges()
    {
        // Shows each queued officer in turn and waits until the window is closed, then empties the
        // list. With nothing queued it only waits one frame.
        for (int i = 0; i < loyalityChangeEmployees.Count; i++)
        {
            Employee cop = loyalityChangeEmployees[i];
            BaseWindowSingleton<CopLoyaltyChangedWindow>.Instance.Show(cop, null);
            yield return new WaitWhile(()=> BaseWindowSingleton<CopLoyaltyChangedWindow>.Instance.IsOpen);
        }

        loyalityChangeEmployees.Clear();

        yield return null;
    }

    public static void AddLoyaltyChangeMessage(Employee employee)
    {
        loyalityChangeEmployees.Add(employee);
    }

    public static void AddMessageOnShiftScreen(Employee sender, string message, Action<Action> action = null)
    {
        senders.Add(sender);
        messages.Add(message);
        actions.Add(action);
    }

    public static void ScheduleActionFirst(Action<Action> action = null)
    {
        scheduledActionsFirst.Add(action);
    }

    public static void ScheduleAction(Action<Action> action = null)
    {
        scheduledActions.Add(action);
    }

    /// <summary>
    /// Empties all the queues on game over, so nothing queued carries over into the next game.
    /// </summary>
    static void CleanUp()
    {
        IsVisible = false;
        senders.Clear();
        messages.Clear();
        actions.Clear();
        scheduledActions.Clear();
        scheduledActionsFirst.Clear();
        loyalityChangeEmployees.Clear();
    }
}
