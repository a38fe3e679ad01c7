/*
 * Offers generator loot only when the inventory holds at least one of every item type except None
 * and TaserCartridge. On the shift screen of the day after acceptance, one of each of those types
 * is taken from the inventory and recorded in RemovedItem. On the day after that, the recorded
 * items are put back and the mission ends. Also on the first day after acceptance, a dead male cop
 * in the current shift triggers a one-time morale penalty and a message from a random available
 * cop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Starts: immediately.
/// Loot changes: Accepting gives generator loot; the next day all items are removed and the day after they are restored.
/// Shop changes: None.
/// Depends on: None.
/// Depends for: None.
/// </summary>
public class InYourFaceMission20 : InYourFaceBase
{
    /// <summary>
    /// Makes sure the dead-cop penalty and message in OnSpecialCondition happen only once.
    /// </summary>
    private bool messageShown;

    /// <summary>
    /// Records exactly which item types were taken, so the restore two days after acceptance adds
    /// back only those items.
    /// </summary>
    public List<TacticsItems> RemovedItem { get; set; }

    public override void OnShiftScreen()
    {
        int day = GameManager.State.Day;
        if (Choices.Count == 1 && day == DayAccepted + 1)
        {
            RemovedItem = new List<TacticsItems>();
            foreach (TacticsItems item in Enum.GetValues(typeof(TacticsItems)))
            {
                if (item == TacticsItems.None || item == TacticsItems.TaserCartridge) continue;
                // The return value of Remove tells whether the item was found, so only items
                // actually taken end up in RemovedItem.
                if (GameManager.State.Inventory.Items.Remove(item))
                {
                    RemovedItem.Add(item);
                }
            }
        }
        else if (Choices.Count == 1 && day == DayAccepted + 2)
        {
            // Each recorded type is added back once, matching the single removal made per type the
            // day before.
            foreach (TacticsItems item in RemovedItem)
            {
                GameManager.State.Inventory.Items.Add(item);
            }
            IsDone = true;
        }
    }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        base.OnMapUpdate(callback);
        if (Choices.Count == 0)
        {
            // check if all (all except taser battery) items are present
            bool hasItems = true;
            // Any missing type stops the scan early and suppresses the offer for this map update.
            foreach (TacticsItems item in Enum.GetValues(typeof(TacticsItems)))
            {
                if (item == TacticsItems.None || item == TacticsItems.TaserCartridge) continue;
                if (!GameManager.State.Inventory.Items.Contains(item))
                {
                    hasItems = false;
                    break;
                }
            }
            if (!hasItems)
            {
                return;
            }
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            // The confirm action only grants the loot and does not invoke callback.
            ShowConfirmationWindow(1, () =>
            {
                ReceiveLoot();
            });
        }
    }

    private void ReceiveLoot()
    {
        string lootId = "LOOT_GENERATOR";
        GameManager.State.Loot.Add(lootId);
        // The localized loot name is wrapped in bold rich-text tags before it is put into the
        // received-loot message.
        var locname = $"<b>{TextDatabase.Localize(lootId + "_NAME")}</b>";
        var lootMessage = string.Format(TextDatabase.Localize("LootRecievedMessage"), locname);
        BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedLoot(lootId, null, null, lootMessage, () => { });
    }

    public override void OnSpecialCondition()
    {
        int day = GameManager.State.Day;
        if (Choices.Count == 1 && day == DayAccepted + 1 && !messageShown)
        {
            Employee deadMale = GameManager.State.Employees.CurrentShift.Find(cop => cop.IsDead && cop.Gender == GenderTypes.Male);
            if (deadMale != null)
            {
                // The flag is set before the available-cops check, so the penalty to every
                // employee is applied once even when nobody is left to send the message.
                messageShown = true;
                GameManager.State.Employees.Employees.ForEach(cop => cop.Stats.ChangeHappiness(-2));
                List<Employee> availableCops = GetAvailableCops();
                if (availableCops.Count == 0)
                {
                    return;
                }
                Employee sender = availableCops.GetRandomItem();
                // The localized text takes the dead cop's first name for three placeholders.
                Message = string.Format(TextDatabase.Localize($"{Id}_YES1"), deadMale.FirstName, deadMale.FirstName, deadMale.FirstName);
                DayManager.ScheduleAction(GameManager.State.HoursPassed, () =>
                {
                    BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(sender, Message, false, () => { });
                });
            }
        }
    }

    public override void Accept()
    {
        base.Accept();
    }

    public override void Refuse()
    {
        base.Refuse();
        switch (Choices.Count)
        {
            case 1:
                IsDone = true;
                break;
        }
    }
}
