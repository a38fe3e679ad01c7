/*
 * Tracks the player's item stock as a list with one entry per copy and prices items with
 * PriceMultiplier. For assaults, it counts and takes items from both the stock and employees not
 * reserved for an assault. Shift-shop unavailability is kept in a list that is not saved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class Inventory
{
    public Inventory()
    {
        Items = new List<TacticsItems>();
        PriceMultiplier = 1;
    }

    public List<TacticsItems> Items { get; set; }

    /// <summary>
    /// Not saved and created only by the first SetUnavailableInShiftShop call, so it is null until
    /// then.
    /// </summary>
    [XmlIgnore]
    public List<TacticsItems> UnavailableInShiftShop { get; private set; }

    public float PriceMultiplier { get; set; }

    public int GetItemCount(TacticsItems item)
    {
        int count = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] == item)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts stock copies plus copies carried by employees who are not reserved for an assault.
    /// </summary>
    public int GetUnreservedItemCount(TacticsItems item)
    {
        int count = 0;
        for (int i = 0; i < Items.Count; i++)
        {
            if (Items[i] == item)
            {
                count++;
            }
        }

        for (int i = 0; i < GameManager.State.Employees.Employees.Count; i++)
        {
            Employee employee = GameManager.State.Employees.Employees[i];
            if (employee.IsReservedForAssult)
            {
                continue;
            }

            for (int j = 0; j < employee.Items.Count; j++)
            {
                if (employee.Items[j] == item)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Takes one copy from stock if there is one; otherwise takes one from the first unreserved
    /// employee carrying it. If no copy is found, nothing changes.
    /// </summary>
    public void RemoveItemForAssault(TacticsItems item)
    {
        if (Items.Remove(item))
        {
            return;
        }

        for (int i = 0; i < GameManager.State.Employees.Employees.Count; i++)
        {
            Employee employee = GameManager.State.Employees.Employees[i];
            if (employee.IsReservedForAssult)
            {
                continue;
            }

            for (int j = 0; j < employee.Items.Count; j++)
            {
                if (employee.Items.Remove(item))
                {
                    return;
                }
            }
        }
    }

    public int GetItemPrice(TacticsItems item)
    {
        // Rounded to the nearest whole price: a base of 30 with multiplier 1.5 gives 45.
        return Mathf.RoundToInt(item.GetBasePrice() * PriceMultiplier);
    }

    public void BuyItem(TacticsItems item)
    {
        // Charges the price at the current multiplier, then adds one copy to stock.
        GameManager.State.Jack.SpendTabs(GetItemPrice(item));
        Items.Add(item);
    }

    public void SetUnavailableInShiftShop(TacticsItems item, bool unavailable)
    {
        if (UnavailableInShiftShop == null)
        {
            UnavailableInShiftShop = new List<TacticsItems>();
        }

        // Adds at most once and removes only when present, so repeated calls with the same flag
        // change nothing.
        if (!UnavailableInShiftShop.Contains(item) && unavailable)
        {
            UnavailableInShiftShop.Add(item);
        }

        if (UnavailableInShiftShop.Contains(item) && !unavailable)
        {
            UnavailableInShiftShop.Remove(item);
        }
    }
}
