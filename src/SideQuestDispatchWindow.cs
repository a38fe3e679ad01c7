/*
 * Sets up the dispatch window for a side quest and checks the team before sending. OnInitialize
 * enables the first NumCops slots, sets the portrait, tints the listed elements with the
 * assignment color and starts the portrait animation. ShouldBeSent blocks dispatch while any
 * assigned employee is disloyal and shows them in a message window. For a platinum quest it leaves
 * the final decision to TrySendCops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SideQuestDispatchWindow : DispatchWindowSingletone<SideQuestDispatchWindow>
{
    [SerializeField]
    private Image Portrait;

    [SerializeField]
    private Animator PortraitAnimator;

    [SerializeField]
    private List<Image> ColoredElements = null;

    private bool isPlatinum;
    public bool IsPlatinum
    {
        get
        {
            return isPlatinum;
        }
    }

    protected override void OnInitialize(Assignment assignment)
    {
        var sideQuest = assignment as SideQuest;

        // With NumCops 2 and four slots, slots 0 and 1 are enabled and slots 2 and 3 are locked.
        for (int i = 0; i < Slots.Length; i++)
        {
            Slots[i].IsSlotEnabled = i < sideQuest.NumCops;
        }

        Portrait.sprite = sideQuest.Portrait;
        isPlatinum = assignment is PlatinumSideQuest;

        foreach (var el in ColoredElements)
        {
            el.color = assignment.Color;
        }

        PortraitAnimator.SetTrigger("Play");
    }

    protected override bool ShouldBeSent()
    {
        if (Assignment is SideQuest)
        {
            var disloyals = new List<Employee>();
            foreach (Employee employee in Resources)
            {
                if (employee != null && !employee.Stats.IsLoyal)
                {
                    disloyals.Add(employee);
                }
            }

            if (disloyals.Count > 0)
            {
                BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(disloyals, TextDatabase.Localize("DisloyalSideQuestMessage"));
                return false;
            }
        }

        if (Assignment is PlatinumSideQuest)
        {
            var platinum = (PlatinumSideQuest)Assignment;

            // The quest receives the Send method and the resources, and its return value becomes
            // the result.
            return platinum.TrySendCops(Send, Resources);
        }

        return true;
    }
}
