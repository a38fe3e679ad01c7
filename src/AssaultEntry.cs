/*
 * Stores the player's progress on one part of an assault: three cop slots held as ids (an empty
 * string marks a free slot), three intel flags, and an optional wiretap. Public methods such as
 * AssignCop, BuyIntel and CopQualified take 1-based slot and intel positions, while the lists and
 * Data.Slots are 0-based. The static AssaultEntryData and the owning Assault are not serialized;
 * they are set either by the data constructor or by OnDeserialization. Qualification compares a
 * cop's condition, stats and skills, and the inventory's unreserved items, against a slot's
 * requirements. AssignCop then moves those items from the inventory to the cop.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class AssaultEntry
{
    /// <summary>
    /// Used by the XML serializer: both lists start empty and are filled from the save, whereas the
    /// data constructor pre-fills three items in each.
    /// </summary>
    public AssaultEntry()
    {
        CopsAssigned = new List<string>();
        IntelUnlocked = new List<bool>();
    }
    
    public AssaultEntry(Assault assault, AssaultEntryData data)
    {
        Index = data.Index;
        Data = data;
        Assault = assault;
        CopsAssigned = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            CopsAssigned.Add(string.Empty);
        }

        IntelUnlocked = new List<bool>();
        for (int i = 0; i < 3; i++)
        {
            IntelUnlocked.Add(false);
        }
    }
    
    public int Index { get; set; }
    public string Id => Data.Id;
    public string Title => TextDatabase.Localize(Id + "_TITLE");
    public List<string> CopsAssigned { get; set; }
    
    /// <summary>
    /// Counts non-empty ids in the first three slots, so CopsAssigned must hold at least three
    /// items.
    /// </summary>
    [XmlIgnore]
    public int NumCops
    {
        get
        {
            var cops = 0;
            for (int i = 0; i < 3; i++)
            {
                if(!string.IsNullOrEmpty(CopsAssigned[i]))
                {
                    cops++;
                }
            }

            return cops;
        }
    }

    public List<bool> IntelUnlocked { get; set; }

    public string WiretapCopId { get; set;}

    [XmlIgnore]
    public bool IsWiretapping => !string.IsNullOrEmpty(WiretapCopId);

    public bool WiretapCompleted { get; set; }

    [XmlIgnore]
    public Assault Assault { get; private set; }

    /// <summary>
    /// Counts unlocked flags among the first three, from 0 to 3.
    /// </summary>
    [XmlIgnore]
    public int NumIntel
    {
        get
        {
            var num = 0;
            for (int i = 0; i < 3; i++)
            {
                if (IntelUnlocked[i])
                {
                    num++;
                }
            }

            return num;
        }
    }

    /// <summary>
    /// An entry is complete only when all three intel are unlocked and all three slots are filled.
    /// </summary>
    [XmlIgnore]
    public bool Completed => NumIntel == 3 && NumCops == 3;
    
    [XmlIgnore]
    public AssaultEntryData Data { get; private set; }

    /// <summary>
    /// The cop first gives back whatever items it holds and then takes the slot. On day 0 no items
    /// move. Otherwise each non-None item of the slot goes from the inventory to the cop, and a
    /// Taser brings a TaserCartridge along unless the slot's other item is already a cartridge. For
    /// example, Taser with None moves a Taser and a cartridge, while Taser with TaserCartridge
    /// moves just those two.
    /// </summary>
    public void AssignCop(int slotIndex, Employee cop)
    {
        cop.GiveBackItems();
        CopsAssigned[slotIndex - 1] = cop.Id;
        
        if (GameManager.State.Day == 0) return;
        
        var slot1Item = Data.Slots[slotIndex - 1].Item1;
        var slot2Item = Data.Slots[slotIndex - 1].Item2;
        
        if (slot1Item != TacticsItems.None)
        {
            GameManager.State.Inventory.RemoveItemForAssault(slot1Item);
            cop.Items.Add(slot1Item);

            if (slot1Item == TacticsItems.Taser && slot2Item != TacticsItems.TaserCartridge)
            {
                GameManager.State.Inventory.RemoveItemForAssault(TacticsItems.TaserCartridge);
                cop.Items.Add(TacticsItems.TaserCartridge);
            }
        }

        if (slot2Item != TacticsItems.None)
        {
            GameManager.State.Inventory.RemoveItemForAssault(slot2Item);
            cop.Items.Add(slot2Item);

            if (slot2Item == TacticsItems.Taser && slot1Item != TacticsItems.TaserCartridge)
            {
                GameManager.State.Inventory.RemoveItemForAssault(TacticsItems.TaserCartridge);
                cop.Items.Add(TacticsItems.TaserCartridge);
            }
        }
    }
    
    /// <summary>
    /// The count is the number of non-None items on the slot this cop fills, 0 to 2; the extra
    /// cartridge that AssignCop adds with a Taser is not included.
    /// </summary>
    public int GetNumReservedItemsForCop(string copId)
    {
        for (int i = 0; i < CopsAssigned.Count; i++)
        {
            if(CopsAssigned[i] == copId)
            {
                int value = 0;

                if (Data.Slots[i].Item1 != TacticsItems.None) value++;
                if (Data.Slots[i].Item2 != TacticsItems.None) value++;
            
                return value;
            }
        }

        return 0;
    }
    
    public void OnDeserialization(Assault assault, AssaultEntryData data)
    {
        Assault = assault;
        Data = data;
    }

    /// <summary>
    /// index is 1-based. The informant is paid in money when its money price is positive; otherwise
    /// its loot item is removed from the player's loot.
    /// </summary>
    public void BuyIntel(int index)
    {
        var informant = Data.Informants[index - 1];
        if (informant.MoneyBargain > 0)
        {
            GameManager.State.Jack.SpendMoney(informant.MoneyBargain);
        }
        else
        {
            GameManager.State.Loot.Remove(informant.LootBargain);
        }
        
        IntelUnlocked[index - 1] = true;
    }

    /// <summary>
    /// Clearing WiretapCopId makes IsWiretapping false, and all three intel become unlocked.
    /// </summary>
    public void FinishWiretap()
    {
        WiretapCompleted = true;
        WiretapCopId = null;

        for (int i = 0; i < 3; i++)
        {
            IntelUnlocked[i] = true;
        }
    }

    /// <summary>
    /// Only free slots whose matching intel is already unlocked are tried, with the item check on;
    /// returns true at the first slot the cop qualifies for.
    /// </summary>
    public bool CopQualifiedForAny(Employee cop)
    {
        for (int i = 1; i <= 3; i++)
        {
            if(!string.IsNullOrEmpty(CopsAssigned[i - 1])) continue;
            if(!IntelUnlocked[i - 1]) continue;

            if(CopQualified(cop, i, true))
                return true;
        }

        return false;
    }
    
    /// <summary>
    /// Dead, injured, on-call and off-shift cops are rejected first. Then come the items (only when
    /// checkItems is set), the characteristic and finally the skill, whose result decides when a
    /// skill is set. A characteristic passes when the stat is at least the level: level 3 passes
    /// with stat 3 and fails with stat 2.
    /// </summary>
    public bool CopQualified(Employee cop, int slotIndex, bool checkItems)
    {
        if (cop.IsDead || cop.Injured || cop.IsStayingOnCall || !cop.IsWorkingToday)
        {
            return false;
        }

        var slot = Data.Slots[slotIndex - 1];
        if(checkItems && !PlayerHasUnreservedItem(slot.Item1, slot.Item2))
        {
            return false;
        }
        
        if (slot.Characteristic != SideQuestCharacteristics.None)
        {
            int level;
            var characteristic = slot.Characteristic.GetCopCharacteristic(out level);

            if (cop.Stats[characteristic] < level)
            {
                return false;
            }
        }

        if (slot.Skill != TacticsSkills.None)
        {
           return slot.Skill.CopHasSkill(cop);
        }
        
        return true;
    }

    /// <summary>
    /// A lone Taser also needs one unreserved cartridge. Two identical items need at least two in
    /// stock. A Taser paired with a different item that is not a cartridge needs a free cartridge
    /// as well. After those checks, both items must have at least one unreserved copy.
    /// </summary>
    private bool PlayerHasUnreservedItem(TacticsItems item1, TacticsItems item2)
    {
        if(item1 == TacticsItems.None && item2 == TacticsItems.None)
        {
            return true;
        }
        
        if (item1 == TacticsItems.None)
        {
            return GameManager.State.Inventory.GetUnreservedItemCount(item2) > 0 &&
                   (item2 != TacticsItems.Taser || GameManager.State.Inventory.GetUnreservedItemCount(TacticsItems.TaserCartridge) > 0);
        }

        if (item2 == TacticsItems.None)
        {
            return GameManager.State.Inventory.GetUnreservedItemCount(item1) > 0 &&
                   (item1 != TacticsItems.Taser || GameManager.State.Inventory.GetUnreservedItemCount(TacticsItems.TaserCartridge) > 0);
        }

        if (item1 == item2)
        {
            return GameManager.State.Inventory.GetUnreservedItemCount(item1) > 1;
        }
        
        if (item1 == TacticsItems.Taser)
        {
            if (item2 != TacticsItems.TaserCartridge)
            {
                if (GameManager.State.Inventory.GetUnreservedItemCount(TacticsItems.TaserCartridge) == 0) return false;
            }
        }
        else if(item2 == TacticsItems.Taser)
        {
            if (item1 != TacticsItems.TaserCartridge)
            {
                if (GameManager.State.Inventory.GetUnreservedItemCount(TacticsItems.TaserCartridge) == 0) return false;
            }
        }
        
        return GameManager.State.Inventory.GetUnreservedItemCount(item1) > 0 &&
               GameManager.State.Inventory.GetUnreservedItemCount(item2) > 0;
    }
}
