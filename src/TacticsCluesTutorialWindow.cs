/*
 * Runs a tutorial where the player picks exactly three loot items from a list built from the
 * TACTICS0001 loot bargains plus extra loot. Each item toggles its selection and calls
 * UpdateWindow, which enables Proceed and locks the other items once three are chosen. On close,
 * the chosen ids become the tutorial loot and are added to the player's loot.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TacticsCluesTutorialWindow : BaseWindowSingleton<TacticsCluesTutorialWindow>
{
	[SerializeField] private TextMeshProUGUI Title = null;
	[SerializeField] private TextMeshProUGUI Message = null;
	[SerializeField] private TextMeshProUGUI SelectedCountText = null;
	[SerializeField] private RectTransform ItemsRoot = null;
	[SerializeField] private ClueLootItem LootPrefab = null;
	[SerializeField] private Button ProceedButton = null;
	[SerializeField] private UIGroupNavigation Navigation = null;

    private Action closeCallback;

    private List<string> selectedItems = new List<string>();
    private List<ClueLootItem> items = new List<ClueLootItem>();

    private List<string> otherLoot = new List<string>()
    {
        "LOOT_MARIJUANA"
    };

	public void Show(Action closeCallback = null)
    {
        this.closeCallback = closeCallback;
        
		Title.text = TextDatabase.Localize("TacticsCluesTutorialTitle", true);
		Message.text = TextDatabase.Localize("TacticsCluesTutorialMessage", true);

        InitializeItems();
        UpdateWindow();

        Open();
    }

    private void InitializeItems()
    {
        var data = TacticsDatabase.Instance["TACTICS0001"];

        List<string> newLoot = new List<string>();
        newLoot.AddRange(data.LootBargains);
        newLoot.AddRange(otherLoot);

        newLoot = newLoot.Randomize();

        foreach (var l in newLoot)
        {
            // item is declared inside the loop, so each click handler toggles its own item.
            var item = Instantiate(LootPrefab, ItemsRoot, false);
            item.transform.localScale = Vector3.one;
            items.Add(item);

            item.Initialize(l, () =>
            {
                item.IsSelected = !item.IsSelected;
                if (item.IsSelected)
                {
                    selectedItems.Add(item.Id);
                }
                else
                {
                    selectedItems.Remove(item.Id);
                }

                UpdateWindow();
            });
        }
    }

    private void UpdateWindow()
    {
        Update();

        ProceedButton.interactable = selectedItems.Count == 3;

        SelectedCountText.text = selectedItems.Count + "/3";
        foreach (var item in items)
        {
            // At three selections only the chosen items stay interactable, so one must be
            // deselected before another can be picked.
            if (selectedItems.Count == 3)
            {
                item.Interactable = item.IsSelected;
            }
            else
            {
                item.Interactable = true;
            }
        }

        Navigation.SetDirty();
    }

    public void Proceed()
    {
        Animator.SetBool("Next", true);
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        // Stores the same list instance that selectedItems refers to, not a copy. This runs on any
        // close, so whatever is selected at that moment is saved.
        GameManager.State.Tactics.CluesTutorialLoot = selectedItems;
        GameManager.State.Loot.AddRange(selectedItems);

        var c = closeCallback;
        closeCallback = null;

        if (c != null)
            c();
    }
}
