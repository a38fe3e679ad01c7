/*
 * A singleton window that announces a perk an employee has earned. Perk windows are shown one at a
 * time: while a callback is pending, further perks are chained behind it. A list of perks is shown
 * one after another, and a final callback runs after the last one. OnClose runs and clears the
 * pending callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PerkEarnedWindow : BaseWindowSingleton<PerkEarnedWindow>
{
    [SerializeField]
    private Image PerkIcon;
    [SerializeField]
    private TextMeshProUGUI Message;
    [SerializeField]
    private TextMeshProUGUI PerkName;
    [SerializeField]
    private TextMeshProUGUI PerkDescription;
    [SerializeField]
    private Animator PerkAnimator;

    private Action callback;

    public void Show(Employee cop, int index, Action callback)
    {
        var perk = ((TacticsSkills)index).GetAction();
        Sprite icon = TacticsDatabase.GetActionIcon(perk);
        string name = perk.GetName();
        string description = perk.GetDescription();
        // The localization key is suffixed with the employee's gender. The surname and perk name
        // are wrapped in bold tags as the two format arguments.
        string message = string.Format(
                TextDatabase.Localize("PerksEarnedMessage" + cop.Gender),
                "<b>" + cop.Surname + "</b>",
                "<b>" + name + "</b>");
        // If a callback is still pending, this perk is queued behind it and shown once that
        // callback has run.
        if(this.callback != null)
        {
            // The pending callback is wrapped, so the earlier perk's callback runs first and this
            // perk is shown afterwards.
            var call = this.callback;
            this.callback = () =>
            {
                call();
                Show(cop, index, callback);
            };
            return;
        }
        this.callback = callback;

        Open();
        Message.text = message;
        PerkName.text = name;
        // The name's minimum layout width is set to its preferred text width, so the layout does
        // not squeeze the name.
        PerkName.gameObject.GetComponent<LayoutElement>().minWidth = PerkName.GetPreferredValues().x;
        PerkDescription.text = description;
        PerkIcon.sprite = icon;
    }

    public void Show(Employee cop, List<int> skillIndexes, Action callback)
    {
        ShowSkillsRecursive(cop, skillIndexes, 0, callback);
    }

    private void ShowSkillsRecursive(Employee cop, List<int> skillIndexes, int index, Action callback)
    {
        // Each perk's callback shows the next index. For [1, 2, 5], perk 1 is shown, then 2 on
        // close, then 5, then callback. With an empty list, callback runs at once.
        if(index < skillIndexes.Count)
        {
            Show(cop, skillIndexes[index], () => ShowSkillsRecursive(cop, skillIndexes, index + 1, callback));
        }
        else if(callback != null)
        {
            callback();
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        PerkAnimator.SetTrigger("Fall");
        SoundEffectManager.PlaySound("PerkUnlocked");
    }

    protected override void OnClose()
    {
        // The callback is cleared before it runs, so a Show called inside it finds no pending
        // callback and opens the window directly instead of queueing.
        var call = callback;
        if(call != null)
        {
            callback = null;
            call();
        }
    }

    [ContextMenu("Test")]
    void Test()
    {
        // Needs at least two employees on the current shift.
        Employee cop = GameManager.State.Employees.CurrentShift[1];
        var skillList = new List<int>();
        skillList.Add(1);
        skillList.Add(2);
        skillList.Add(5);
        Show(cop, skillList, () => { });
    }
}
