/*
 * Panel for moving inventory items into one employee's loadout. Button i stands for TacticsItems
 * value i + 1, and its count comes from the shared inventory. Show first returns everything the
 * employee carries to the inventory, so each opening starts from an empty loadout. Clicks then
 * move one item at a time from the inventory to the employee, up to four.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemsList : MonoBehaviour
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private ItemButton[] Buttons;

    [SerializeField]
    private Image ItemIcon;
    [SerializeField]
    private TextMeshProUGUI ItemName;
    [SerializeField]
    private TextMeshProUGUI ItemDescription;

    [SerializeField]
    private SimpleFocusGroup FocusGroup;

    [SerializeField]
    private UIGroupNavigation Navigation;
    
    public bool IsVisible { get; private set; }

    private UnitInfoCard infoCard;

    public void Initialize()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            TacticsItems item = (TacticsItems)(i + 1);
            Buttons[i].Initialize(item, GameManager.State.Inventory.GetItemCount(item), OnItemHighlighted, OnItemSelected, OnItemClicked);
        }

        // The detail panel shows Baton until a button is selected.
        ShowItemInfo(TacticsItems.Baton);
    }

    public void Show(UnitInfoCard infoCard)
    {
        IsVisible = true;
        this.infoCard = infoCard;

        GameManager.State.Inventory.Items.AddRange(infoCard.Employee.Items);
        infoCard.Employee.Items.Clear();
        infoCard.UpdateInfo();

        UpdateCounts();

        Animator.SetBool("IsEnabled", true);

        FocusGroup.IsActive = true;
    }

    public void Hide()
    {
        Animator.SetBool("IsEnabled", false);
        IsVisible = false;
        infoCard = null;

        FocusGroup.IsActive = false;
    }

    public void UpdateCounts()
    {
        for (int i = 0; i < Buttons.Length; i++)
        {
            TacticsItems item = (TacticsItems)(i + 1);
            Buttons[i].Count = GameManager.State.Inventory.GetItemCount(item);
        }

        // Navigation is flagged after counts change because zero-count buttons become
        // non-interactable.
        Navigation.SetDirty(1);
    }

    private void OnItemHighlighted(ItemButton button)
    {
        button.Select();
    }

    private void OnItemSelected(ItemButton button)
    {
        ShowItemInfo(button.Item);
    }

    private void ShowItemInfo(TacticsItems item)
    {
        ItemIcon.sprite = item.GetIcon();
        ItemName.text = item.GetName();
        ItemDescription.text = item.GetDescription();
    }

    /// <summary>
    /// Ignored while hidden or when the employee already holds four items. For an employee with
    /// CharacterPreset 10, clicking Baton shows a message instead of giving the item. Otherwise one
    /// entry moves from the inventory to the employee and the count drops by one, and navigation is
    /// refreshed when the count reaches zero.
    /// </summary>
    private void OnItemClicked(ItemButton button)
    {
        if (!IsVisible)
            return;

        if (infoCard.Employee.Items.Count == 4)
            return;

        if (infoCard.Employee.CharacterPreset == 10 && button.Item == TacticsItems.Baton)
        {
            CopCharacterPreset10();
            return;
        }

        infoCard.Employee.Items.Add(button.Item);
        GameManager.State.Inventory.Items.Remove(button.Item);
        infoCard.UpdateInfo();

        button.Count--;

        if (button.Count == 0)
            Navigation.SetDirty(1);
    }

    /// <summary>
    /// CharacterMessagesShown is raised before use and clamped to 1..3 to choose the message. The
    /// first attempt shows message 1; the second shows message 2 and costs 3 happiness; the third
    /// shows message 3 and makes the employee disloyal for good; later attempts repeat message 3
    /// with no effect. Penalties apply only when the message window's callback runs.
    /// </summary>
    private void CopCharacterPreset10()
    {
        Employee cop = infoCard.Employee;
        int characterPresetIndex = ++ cop.CharacterMessagesShown;
        characterPresetIndex = Mathf.Clamp(characterPresetIndex, 1, 3);
        string message = cop.CharacterPresetMessage(characterPresetIndex);

        EmployeeMessageWindow.Instance.Show(cop, message, true, () =>
        {
            if (cop.CharacterMessagesShown == 2)
                cop.Stats.ChangeHappiness(-3);

            if (cop.CharacterMessagesShown == 3)
                cop.Stats.MakeDisloyalForever();

            infoCard.UpdateInfo();
            return;
        });
    }
}
