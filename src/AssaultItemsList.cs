/*
 * A panel of item buttons that equips a selected cop from the shared inventory for an assault.
 * Initialize binds the assault and sets up one button per item type. Show takes a card, returns
 * that cop's unreserved items to inventory and refreshes the counts. After that, each click moves
 * one item from inventory onto the cop, up to four.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AssaultItemsList : MonoBehaviour
{
    [SerializeField] Animator Animator;
    [SerializeField] ItemButton[] Buttons;

    [SerializeField] Image ItemIcon;
    [SerializeField] TextMeshProUGUI ItemName;
    [SerializeField] TextMeshProUGUI ItemDescription;

    [SerializeField] SimpleFocusGroup FocusGroup;
    [SerializeField] UIGroupNavigation Navigation;

    Assault assault;
    UnitInfoCard infoCard;

    public bool IsVisible { get; private set; }

    public void Initialize(Assault assault)
    {
        this.assault = assault;

        for (int i = 0; i < Buttons.Length; ++i)
        {
            // Buttons map to item types by position starting at 1, so Buttons[0] is item value 1.
            // The button order must match the enum.
            var item = (TacticsItems)(i + 1);

            Buttons[i].Initialize(item, GameManager.State.Inventory.GetItemCount(item), 
                this.OnItemHighlighted, this.OnItemSelected, this.OnItemClicked);
        }

        // Baton is shown as the default detail until another item is selected.
        this.ShowItemInfo(TacticsItems.Baton);
    }

    public void Show(UnitInfoCard infoCard)
    {
        IsVisible = true;

        this.infoCard = infoCard;

        // The slot's reserved items stay on the cop; the items past them go back to inventory,
        // taken off one at a time from the same index.
        int offset = assault.GetNumReservedItemsForCop(infoCard.Employee.Id);

        while (infoCard.Employee.Items.Count > offset)
        {
            var item = infoCard.Employee.Items[offset];
            infoCard.Employee.Items.RemoveAt(offset);
            GameManager.State.Inventory.Items.Add(item);
        }

        infoCard.UpdateInfo();

        // Counts are recomputed after the returned items reach inventory, so they include them.
        this.UpdateCounts();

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
        for (int i = 0; i < Buttons.Length; ++i)
        {
            var item = (TacticsItems)(i + 1);
            Buttons[i].Count = GameManager.State.Inventory.GetUnreservedItemCount(item);
        }

        Navigation.SetDirty(1);
    }

    void OnItemHighlighted(ItemButton button)
    {
        button.Select();
    }

    void OnItemSelected(ItemButton button)
    {
        ShowItemInfo(button.Item);
    }

    void ShowItemInfo(TacticsItems item)
    {
        ItemIcon.sprite = item.GetIcon();
        ItemName.text = item.GetName();
        ItemDescription.text = item.GetDescription();
    }

    void OnItemClicked(ItemButton button)
    {
        if (IsVisible == false) return;
        // A cop carries at most four items; clicks beyond that are ignored.
        if (infoCard.Employee.Items.Count == 4) return;
        
        infoCard.Employee.Items.Add(button.Item);

        GameManager.State.Inventory.RemoveItemForAssault(button.Item);

        infoCard.UpdateInfo();
        // The count is lowered locally instead of being read again from inventory, matching the
        // single item just moved.
        button.Count = button.Count - 1;

        // Navigation is marked dirty only when a button reaches zero.
        if (button.Count == 0)
        {
            Navigation.SetDirty(1);
        }
    }
}
