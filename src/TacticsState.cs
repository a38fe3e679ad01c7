/*
 * Holds the setup of the current tactics mission: its Id, the cops taking part, an optional
 * sniper, three purchasable clues and the outcome flags. Each Initialize method starts with Clear
 * and then fills the state from a tactics assignment, a gang arrest, an assault or the final
 * police-station mission. The clue methods take a 1-based index into the three clues.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TacticsState
{
    public TacticsState()
    {
        Cops = new List<Employee>();
        Skills = new List<TacticsSkills>();
        CluesBought = new bool[3];
    }

    public string Id { get; set; }

    public bool HasSniper { get; set; }

    public bool[] CluesBought { get; set; }

    public List<Employee> Cops { get; private set; }
    public List<TacticsSkills> Skills { get; set; }

    public bool IsFinished { get; set; }
    public bool MissionSuccessful { get; set; }

    public string ObjectiveText
    {
        get
        {
            // A null Id gives empty text; otherwise the key is the Id with "_OBJECTIVE" appended.
            return Id == null ? string.Empty : TextDatabase.Localize(Id + "_OBJECTIVE");
        }
    }

    public string LeaderName
    {
        get
        {
            // The TIEASSAULT mission has its own leader name; every other Id asks GangDatabase for
            // the key of the boss name.
            if (Id == "TIEASSAULT")
            {
                return TextDatabase.Localize("TieLeaderName");
            }
            return TextDatabase.Localize(GangDatabase.GetBossNameId(Id));
        }
    }

    public string SuspectName
    {
        get
        {
            if (Id == "TIEASSAULT")
            {
                return TextDatabase.Localize("TieName");
            }
            return TextDatabase.Localize("TacticsGenericEnemyName");
        }
    }

    /// <summary>
    /// Set only by InitializeAssault and reset by Clear.
    /// </summary>
    public bool IsAssault { get; private set; }

    public List<string> CluesTutorialLoot { get; set; }

    public void InitializeTactcis(TacticsAssignment assignment)
    {
        Clear();

        Id = assignment.Id;
        // A sniper only sets HasSniper and is not added to Cops; every other resource is added as
        // an Employee.
        foreach (Resource resource in assignment.AllocatedResources)
        {
            if (resource is Sniper)
            {
                HasSniper = true;
                continue;
            }

            Employee employee = resource as Employee;
            Cops.Add(employee);
        }
    }

    public void InitializeGangTactcis(GangTacticsArrest assignment)
    {
        Clear();

        Id = assignment.Gang.Id;
        foreach (Resource resource in assignment.AllocatedResources)
        {
            if (resource is Sniper)
            {
                HasSniper = true;
                continue;
            }

            Employee employee = resource as Employee;
            Cops.Add(employee);
        }
    }

    public void InitializeAssault(Assault assault)
    {
        Clear();

        Id = assault.Id;
        IsAssault = true;
        // Items are taken back from employees before the cops are gathered, and are auto-assigned
        // again afterwards.
        GameManager.State.Employees.TakeBackItesm();
        foreach (AssaultEntry entry in assault.Entries)
        {
            // Each entry contributes exactly three cops. Skills is filled in step with Cops, so
            // Skills[k] is the slot skill of Cops[k]; the other initializers leave Skills empty.
            for (int i = 0; i < 3; i++)
            {
                string id = entry.CopsAssigned[i];
                Employee employee = GameManager.State.Employees[id];
                Cops.Add(employee);
                Skills.Add(entry.Data.Slots[i].Skill);
            }
        }
        GameManager.State.Employees.AutoAssignItems(true);
    }

    public void InitializeLastMission()
    {
        Clear();

        Id = "PoliceStation";
        foreach (Employee employee in GameManager.State.Employees.CurrentShift)
        {
            // Every employee on the current shift is brought back at once and joins; the sniper
            // joins if it is unlocked.
            employee.GoBackInstantly();
            Cops.Add(employee);
        }

        if (GameManager.State.Sniper.IsUnlocked)
        {
            HasSniper = true;
        }
    }

    public void Clear()
    {
        Id = string.Empty;
        HasSniper = false;
        CluesBought[0] = false;
        CluesBought[1] = false;
        CluesBought[2] = false;
        Cops.Clear();
        Skills.Clear();
        IsFinished = false;
        MissionSuccessful = false;
        IsAssault = false;
    }

    public bool IsClueBought(int index)
    {
        // Index 1 reads CluesBought[0]; valid indexes are 1 to 3.
        return CluesBought[index - 1];
    }

    public void BuyClue(int index)
    {
        // A clue can cost loot, money or both, read from the mission's TacticsData at the same
        // 1-based index. A blank loot entry or a price of zero or less is skipped, and the clue is
        // marked bought either way.
        TacticsData data = TacticsDatabase.Instance[Id];

        string lootBargain = data.LootBargains[index - 1];
        int moneyBargain = data.MoneyBargains[index - 1];

        if (!string.IsNullOrEmpty(lootBargain))
        {
            GameManager.State.Loot.Remove(lootBargain);

            if (!GameSettings.Current.Tutorial.TacticsCluesTutorialEnded && CluesTutorialLoot != null)
            {
                // Even if player didn't collect it because there was no space, and lost it forever by compleing tutorial, he can take it as he pays
                CluesTutorialLoot.Remove(lootBargain);
            }
        }

        if (moneyBargain > 0)
        {
            GameManager.State.Jack.SpendMoney(moneyBargain);
        }

        CluesBought[index - 1] = true;
    }
}
