/*
 * Keeps the shop's list of candidate ids (the class is itself a list of strings) and a parallel
 * list of Employee objects built from those ids. RefreshList fills the ids from the employee
 * database, skipping excluded presets, anyone already employed and mission employees, then
 * rebuilds the objects. Candidates rebuilds the objects on read whenever the two counts differ,
 * for example after the ids are loaded from XML. Hire and HireForCarter move one candidate into a
 * staff list and drop it from both lists, so the counts stay equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class CandidateCollection : List<string>
{
    private List<Employee> candidates = new List<Employee>();

    public int RefreshCount { get; set; }
    public int HiredCount { get; set; }

    /// <summary>
    /// Only the id list is meant to be persisted; these objects are excluded from XML and recreated
    /// from the ids.
    /// </summary>
    [XmlIgnore()]
    public List<Employee> Candidates
    {
        get
        {
            // Only the counts are compared, so ids swapped for others of the same number do not
            // trigger a rebuild.
            if (candidates.Count != this.Count)
            {
                InitializeCandidates();
            }
            return candidates;
        }
    }

    /// <summary>
    /// Calls RefreshList every time, with no condition checked here.
    /// </summary>
    public void RefreshListIfNeeded()
    {
        RefreshList();
    }

    public void Hire(Employee employee, bool fromShop)
    {
        // An employee who is already hired is ignored, so nothing is spent or counted twice.
        if (GameManager.State.Employees.Contains(employee.Id))
        {
            return;
        }

        employee.HireDay = GameManager.State.Day;
        employee.EverStartedTheDay = true;
        GameManager.State.Employees.Employees.Add(employee);
        this.Remove(employee.Id);
        candidates.Remove(employee);
        // Only shop hires cost tabs and raise HiredCount; other hires are free.
        if (fromShop)
        {
            GameManager.State.Jack.SpendTabs(employee.TabsPrice);
            HiredCount++;
        }
    }

    /// <summary>
    /// Unlike Hire, this skips the duplicate check and spends nothing.
    /// </summary>
    public void HireForCarter(Employee employee)
    {
        GameManager.State.Employees.CarterEmployees.Add(employee);
        this.Remove(employee.Id);
        candidates.Remove(employee);
    }

    private void RefreshList()
    {
        this.Clear();

        var all = new List<EmployeeData>(EmployeeDatabase.Instance.Items);
        all = all.Randomize();

        foreach (var item in all)
        {
            if (item.Preset == PresetTypes.Initial ||
                item.Preset == PresetTypes.InitialBoss ||
                item.Preset == PresetTypes.New ||
                item.Preset == PresetTypes.ColdOpen)
            {
                continue;
            }

            if (item.Preset == PresetTypes.HireBoss && !GameManager.State.Jack.IsBoss)
            {
                continue;
            }

            if (GameManager.State.Employees.Contains(item.Id))
            {
                continue;
            }

            if (Employee.IsMissionEmployee(item.Id))
            {
                continue;
            }

            // The cap is checked only after an item passes every filter. With a cap of 3 and five
            // eligible items, three are added and the loop stops at the fourth.
            if (this.Count >= GameParametersDatabase.Instance.MaxCopCandidates)
            {
                break;
            }

            this.Add(item.Id);
        }
        RefreshCount++;

        InitializeCandidates();
    }

    private void InitializeCandidates()
    {
        candidates.Clear();

        foreach (var item in this)
        {
            var employee = new Employee(item);
            candidates.Add(employee);
        }

        // Sorted by Employee's own comparison, so the order can differ from the id order.
        candidates.Sort();
    }
}
