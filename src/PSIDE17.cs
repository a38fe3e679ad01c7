/*
 * Platinum side quest that needs six stun grenades, counted across the inventory and every officer
 * on the current shift. When there are enough, TrySendCops removes six, inventory first and then
 * from shift officers chosen at random, and sets gaveItems. Otherwise it offers to send without
 * them, which leaves MetSpecialRequirements false. An accident puts six grenades into the
 * inventory, not back on the officers they came from. Success unlocks friend FRIEND0006 in the
 * report callback.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PSIDE17 : PlatinumSideQuest
{
    private bool canSend = false;
    private bool gaveItems = false;
    private const int needGrenades = 6;
    private TacticsItems stunGrenadeItem = TacticsItems.StunGrenade;

    public PSIDE17(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        ShowReportMessage(() =>
        {
            if (IsSuccessfull)
            {
                string friendId = "FRIEND0006";
                GameManager.State.Friends[friendId].Unlocked = true;

                if (!GameManager.State.ShiftFinished)
                {
                    BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
                }
            }
        });
    }

    public override void OnOfficerGotIntoAccident(Employee employee)
    {
        base.OnOfficerGotIntoAccident(employee);

        if (gaveItems)
        {
            ReturnGrenades();
            gaveItems = false;
        }
    }

    public override bool TrySendCops(Action sendCallback, List<Resource> cops)
    {
        //At start giving loot 
        if (!HaveItems())
        {
            if (!canSend)
            {
                string title = TextDatabase.Localize("PSideConfirmationTitle");
                string text = string.Format(TextDatabase.Localize("PSideConfirmationText"), (cops[0] as Employee).FullName);
                BaseWindowSingleton<ConfirmationWindow>.Instance.Show(title, text, (accept) =>
                {
                    if (accept)
                    {
                        canSend = true;
                        sendCallback();
                    }
                });
            }
        }
        else
        {
            canSend = true;

            // RemoveGrenades sets gaveItems, so the flag becomes true only once the six are taken.
            RemoveGrenades();
        }

        return canSend;
    }

    protected override bool MetSpecialRequirements()
    {
        return gaveItems;
    }

    private bool HaveItems()
    {
        int count = GameManager.State.Inventory.GetItemCount(stunGrenadeItem);
        

        // Grenades carried by every officer on the shift count, not only the officers being sent.
        for (int i = 0; i < GameManager.State.Employees.CurrentShift.Count; i++)
        {
            Employee cop = GameManager.State.Employees.CurrentShift[i];

            count += GetCopGrenadesCount(cop);
        }

        // Example: 2 in the inventory plus 3 and 1 on two officers gives 6, which is enough.
        return count >= needGrenades;
    }

    private int GetCopGrenadesCount(Employee cop)
    {
        int count = 0;
        for(int i = 0; i  < cop.Items.Count; i++)
        {
            if (cop.Items[i] == stunGrenadeItem)
                count++;
        }

        return count;
    }

    private void RemoveGrenades()
    {
        int remainGrenades = needGrenades;

        int invGrenadesCount = GameManager.State.Inventory.GetItemCount(stunGrenadeItem);
        // The inventory count is read once before the loop, so removals do not move the bound.
        // Example: with 4 in the inventory, remainGrenades reaches 2 for the officers.
        for(int i = 0; i < invGrenadesCount && remainGrenades > 0; i++)
        {
            GameManager.State.Inventory.Items.Remove(stunGrenadeItem);
            remainGrenades--;
        }

        // This is a copy of the shift list, so popping entries here leaves the shift itself intact.
        List<Employee> currentShiftCops = new List<Employee>(GameManager.State.Employees.CurrentShift);
        // Officers are drawn at random without repeats until six are taken or none remain; the
        // copy means the shift itself is not reordered.
        while(remainGrenades > 0 && currentShiftCops.Count > 0)
        {
            Employee cop = currentShiftCops.PopRandomItem();

            while (cop.Items.Contains(stunGrenadeItem))
            {
                if (remainGrenades <= 0)
                    break;

                cop.Items.Remove(stunGrenadeItem);
                remainGrenades--;
            }
        }

        gaveItems = true;
    }

    private void ReturnGrenades()
    {
        // Always adds needGrenades to the inventory, even when some of them came from officers.
        for (int i = 0; i < needGrenades; i++)
        {
            GameManager.State.Inventory.Items.Add(stunGrenadeItem);
        }
    }
}
