/*
 * Runs a beer-party offer across three phases: a map update asks for confirmation, the next shift
 * screen gets some available cops drunk, and a drunk cop's message then accepts a second time. The
 * branch Accept and Refuse take is chosen by Choices.Count after the base call. Case 1 of Accept
 * raises morale and uses up beer loot, and case 2 ends the mission. Refusing at the first step
 * costs every available cop one happiness point and ends it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts after At first sight, day: 16 or later.
/// Depends on: None
/// Depends for: None
/// </summary>
public class InYourFaceMission19 : InYourFaceBase
{
    public override void OnShiftScreen()
    {
        if (Choices.Count == 1)
        {
            List<Employee> copsAvailable = GetAvailableCops();
            // With no available cops nothing happens and the choice count stays at one, so the
            // same check runs again on a later shift screen.
            if (copsAvailable.Count == 0)
            {
                return;
            }
            // elect 50% of available cops to get drunk
            float copsToPick = Mathf.Ceil(copsAvailable.Count / 2f);
            // Half the available cops are picked, rounded up. For example, 5 cops give Ceil(2.5) =
            // 3 and 1 cop gives 1.
            for (int i = 0; i < copsToPick; i++)
            {
                Employee cop = copsAvailable.PopRandomItem();
                cop.Stats.MakeDrunk();
            }
            // a drunk cop sends the message
            Employee playerCop = GetAvailableCops().Find(cop => cop.Stats.IsDrunk);
            Message = TextDatabase.Localize($"{Id}_YES1");
            // Closing the drunk cop's message runs Accept before the shift screen continues
            // through callback.
            ShiftStartScreen.AddMessageOnShiftScreen(playerCop, Message, callback =>
            {
                Accept();
                callback();
            });
        }
    }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count == 0)
        {
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            ShowConfirmationWindow(1, () =>
            {
                callback(true);
            });
        }
    }

    public override void Accept()
    {
        base.Accept();
        switch (Choices.Count)
        {
            case 1:
                // The first acceptance gives every available cop +3 happiness and calls
                // Loot.Remove for the beer loot id three times.
                GetAllAvailableCops().ForEach(cop => cop.Stats.ChangeHappiness(3));
                for (int i = 0; i < 3; i++)
                {
                    GameManager.State.Loot.Remove("LOOT_BEER");
                }
                break;

            case 2:
                IsDone = true;
                break;
        }
    }

    public override void Refuse()
    {
        base.Refuse();
        switch (Choices.Count)
        {
            case 1:
                // Refusing at the first step gives every available cop -1 happiness and closes the
                // mission at once.
                GetAllAvailableCops().ForEach(cop => cop.Stats.ChangeHappiness(-1));
                IsDone = true;
                break;
        }
    }
}
