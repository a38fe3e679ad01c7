/*
 * Offers to buy up every stun grenade the player holds, in the inventory and on any employee, for
 * twice the merchant price. It then raises their merchant price fivefold and hides them from the
 * shift shop for four days. Accept fixes the reward at once and schedules the payout and item
 * removal. InitializeNewDay reapplies both restrictions each new day while one choice is recorded.
 * OnConcludeTheDay lifts them when the day count reaches exactly DayAccepted + 4.
 */
using System;

/// <summary>
/// Starts: immediately.
/// Loot changes: None.
/// Shop changes:
/// - Merchant shop: after accepting, stun grenades cost 5x more until 4 days have passed.
/// - Shift shop: after accepting, stun grenades are unavailable until 4 days have passed.
/// Depends on: None.
/// Depends for: None.
/// </summary>
public class InYourFaceMission2 : InYourFaceBase
{
    public override void InitializeNewDay()
    {
        if (Choices.Count == 1)
        {
            // The markup and the shift-shop block are set again at the start of each day during
            // the blockade period.
            ChangePriceInMerchantShop(5f);
            RemoveFromShiftShop(true);
        }
    }

    public override void OnMapUpdate(Action<bool> callback)
    {
        if (Choices.Count == 0)
        {
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            // The third argument of ShowConfirmationWindow is true only when at least one stun
            // grenade is held in the inventory or by an employee.
            int count = GetItemsCount(TacticsItems.StunGrenade);
            ShowConfirmationWindow(1, () =>
            {
                callback(true);
            }, count > 0);
        }
    }

    public override void OnConcludeTheDay()
    {
        // After 4 days, remove the blockade on prices/availability.
        if (DayAccepted + 4 == GameManager.State.Day)
        {
            ChangePriceInMerchantShop(1);
            RemoveFromShiftShop(false);
            IsDone = true;
        }
    }

    public override void Accept()
    {
        base.Accept();
        // The reward is fixed at acceptance. For example, a price of 40 with 3 grenades gives 40 *
        // 3 * 2 = 240, even though the grenades are only removed when the scheduled action runs.
        var reward = GetItemPrice(TacticsItems.StunGrenade) * GetItemsCount(TacticsItems.StunGrenade) * 2;
        DayManager.ScheduleAction(GameManager.State.HoursPassed, () =>
        {
            GameManager.State.Jack.EarnMoney(reward);
            RemoveItems(TacticsItems.StunGrenade);
            Message = string.Format(TextDatabase.Localize("MoneyRecievedMessage"), GameUtilities.FormatMoney(reward));
            BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(Title, Sender, Message, AssetCategory.Messages, "IllegalMoney", reward, "Illegal Money");
        });
        ChangePriceInMerchantShop(5);
        RemoveFromShiftShop(true);
    }

    public override void Refuse()
    {
        base.Refuse();
        IsDone = true;
    }

    /// <summary>
    /// Returns the price of the first merchant listing the item. An active merchant event
    /// (EventIndex &gt; 0) applies the multiplier at EventIndex - 1. For example, a BuyPrice of 30
    /// with a multiplier of 1.5 rounds to 45. If no merchant sells the item, the result is 0.
    /// </summary>
    public int GetItemPrice(TacticsItems item)
    {
        int price = 0;
        foreach (var merchant in GameManager.State.Merchants.Merchants)
        {
            foreach (var merchandise in merchant.Items)
            {
                if (merchandise.Item == item)
                {
                    float multiplier = 1f;
                    if (GameManager.State.Merchants.EventIndex > 0)
                    {
                        multiplier = merchandise.EventMultipliers[GameManager.State.Merchants.EventIndex - 1];
                    }
                    price = UnityEngine.Mathf.RoundToInt(merchandise.BuyPrice * multiplier);
                    break;
                }
            }
            // A rounded price of 0 does not stop the search, so the loop moves on to the next
            // merchant.
            if (price != 0)
            {
                break;
            }
        }
        return price;
    }

    /// <summary>
    /// Counts loose inventory items plus those held by every entry in Employees, not only the
    /// current shift.
    /// </summary>
    public int GetItemsCount(TacticsItems item)
    {
        // ungrouped items
        var count = GameManager.State.Inventory.Items.FindAll(i => i == item).Count;
        // check items that cops have
        foreach (var cop in GameManager.State.Employees.Employees)
        {
            count += cop.Items.FindAll(i => i == item).Count;
        }
        return count;
    }

    /// <summary>
    /// Clears the item from the same places GetItemsCount counts, so a count taken just before this
    /// call matches what is removed.
    /// </summary>
    public void RemoveItems(TacticsItems item)
    {
        // remove ungrouped items
        GameManager.State.Inventory.Items.RemoveAll(i => i == item);
        // remove items from cops
        foreach (var cop in GameManager.State.Employees.Employees)
        {
            cop.Items.RemoveAll(i => i == item);
        }
    }

    /// <summary>
    /// Sets the same extra multiplier for stun grenades on every merchant. A value of 5 applies the
    /// markup and a value of 1 ends it.
    /// </summary>
    private void ChangePriceInMerchantShop(float multiplier)
    {
        foreach (var merchant in GameManager.State.Merchants.Merchants)
        {
            merchant.SetItemExtraMultiplier(TacticsItems.StunGrenade, multiplier);
        }
    }

    /// <summary>
    /// A value of true hides stun grenades from the shift shop, and false makes them available
    /// again.
    /// </summary>
    private void RemoveFromShiftShop(bool remove)
    {
        GameManager.State.Inventory.SetUnavailableInShiftShop(TacticsItems.StunGrenade, remove);
    }
}
