/*
 * Shows one slot of an assault entry. A slot whose intel is still locked is greyed out and can't
 * be clicked. An unlocked slot shows its name, a characteristic with a bar sprite, the requirement
 * text, and up to three item or skill icons. UpdateCop refreshes the portrait, the check mark and
 * the animator's CopSelected flag from the cop assigned to the slot. A click hands the slot index
 * to AssaultAssignmentWindow, which removes that cop. Initialize must run first, because UpdateCop
 * and OnClick both read the entry and index it stores.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AssaultSlotItem : SimpleFocusGroup
{
    [SerializeField]
    Button Button;

    [SerializeField]
    Image Portrait;

    [SerializeField]
    GameObject Check;

    [SerializeField]
    UITextLocalizer SlotName;

    [SerializeField]
    TextMeshProUGUI Requirements;

    [SerializeField]
    UITextLocalizer CharacteristicName;

    [SerializeField]
    Image CharacteristicBar;

    [SerializeField]
    Sprite[] Bars;

    [SerializeField]
    Image[] ItemBorders;

    [SerializeField]
    Image[] ItemIcons;

    /// <summary>
    /// Set by Initialize and read by UpdateCop and OnClick. The index is 1-based, so slot 1 reads
    /// element 0 of IntelUnlocked, CopsAssigned and Slots.
    /// </summary>
    AssaultEntry entry;
    int index;

    public void Initialize(AssaultEntry entry, int index)
    {
        this.entry = entry;
        this.index = index;

        // A locked slot gets no check mark and no selected state, and the method returns before
        // any label or icon is filled in.
        if (!entry.IntelUnlocked[index - 1])
        {
            Check.SetActive(false);
            Button.interactable = false;
            Button.animator.SetBool("CopSelected", false);

            return;
        }

        Button.interactable = true;
        UpdateCop();

        SlotName.SetId(AssaultEntryDatabase.GetSlotNameId(entry.Id, index));

        int magicNumber;
        var characteristics = entry.Data.Slots[index - 1].Characteristic.GetCopCharacteristic(out magicNumber);
        CharacteristicName.SetId(characteristics.ToString());
        // magicNumber is 1-based: a value of 1 picks Bars[0].
        CharacteristicBar.sprite = Bars[magicNumber - 1];

        Requirements.text = TextDatabase.Localize(AssaultEntryDatabase.GetInformantWiretapId(entry.Id, index));

        // Icons are packed from the left in the order Item1, Item2, Skill, and None is skipped.
        // For example, with Item1 None, Item2 set and a skill set, icons 0 and 1 are filled and
        // the loop below greys out icon 2.
        int allIndex = 0;

        var item = entry.Data.Slots[index - 1].Item1;
        if (item != TacticsItems.None)
        {
            SetIcon(allIndex++, item.GetIcon());
        }

        item = entry.Data.Slots[index - 1].Item2;
        if (item != TacticsItems.None)
        {
            SetIcon(allIndex++, item.GetIcon());
        }

        var skill = entry.Data.Slots[index - 1].Skill;
        if (skill != TacticsSkills.None)
        {
            var action = skill.GetAction();
            SetIcon(allIndex++, TacticsDatabase.GetActionIcon(action));
        }

        for (int i = allIndex; i < 3; i++)
        {
            DisableIcon(i);
        }
    }

    public void UpdateCop()
    {
        var cop = entry.CopsAssigned[index - 1];

        // A null or empty cop id means no one is assigned. Otherwise the id is the key into
        // GameManager.State.Employees for the portrait.
        Portrait.enabled = !string.IsNullOrEmpty(cop);
        if (Portrait.enabled)
        {
            Portrait.sprite = GameManager.State.Employees[cop].PortraitWide;
        }

        Check.SetActive(Portrait.enabled);
        Button.animator.SetBool("CopSelected", Portrait.enabled);
    }

    public void OnClick()
    {
        AssaultAssignmentWindow.Instance.RemoveCopFromSlot(index);
    }

    void SetIcon(int index, Sprite sprite)
    {
        var image = ItemBorders[index];
        image.color = UnityEngine.Color.white;

        var icon = ItemIcons[index];
        icon.enabled = true;
        icon.sprite = sprite;
    }

    void DisableIcon(int index)
    {
        var image = ItemBorders[index];
        image.color = UnityEngine.Color.gray;

        var icon = ItemIcons[index];
        icon.enabled = false;
    }
}
