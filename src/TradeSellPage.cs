/*
 * Builds the sell page from the player's own loot and inventory, placing cards through the
 * animated grid. Each card stands for one distinct id and carries how many the player holds, with
 * loot before items. Cards are pooled as on the buy page: reused or instantiated on demand,
 * returned to the pool by Cleanup, and recycled after a reflow once sold out. Selling a card's
 * last unit hides it and starts the grid reflow, and focus is blocked until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeSellPage : TradeWindowPage {
    [SerializeField]
    private TextMeshProUGUI Title;

    [SerializeField]
    private TradeSellItem ItemPrefab;

    [SerializeField]
    private Transform ItemsRoot;

    [SerializeField]
    private TradeAnimatedGrid Grid;

    [SerializeField]
    private GameObject NoItemsMessage;

    [SerializeField]
    private UIGroupNavigation Navigation;

    private List<TradeSellItem> items = new List<TradeSellItem>();

    private List<TradeSellItem> sellItemPool = new List<TradeSellItem>();

    public IEnumerator Show(Merchant merchant) {
        Title.text = TextDatabase.Localize("Sell") + ": " + merchant.Name;
        // Copies the loot list before grouping, then collapses duplicates into one entry with
        // their count, walking from the end: [a, a, b] reverses to [b, a, a], giving b with 1 and
        // a with 2.
        List<string> loot = new List<string>(GameManager.State.Loot);
        foreach (KeyValuePair<string, int> entry in (from x in Enumerable.Reverse(loot)
            group x by x).ToDictionary((IGrouping<string, string> x) => x.Key, (IGrouping<string, string> x) => x.Count())) {
            string text = entry.Key;
            TradeSellItem itemInstance = GetItemInstance();
            itemInstance.Initialize(text, entry.Value);
            itemInstance.EnableForSelling(merchant, OnItemSold);
            Grid.AddItem(itemInstance);
        }
        // This local list hides the field of the same name, so the check below uses this.items to
        // mean the cards.
        List<TacticsItems> items = new List<TacticsItems>(GameManager.State.Inventory.Items);
        foreach (KeyValuePair<TacticsItems, int> entry2 in (from x in Enumerable.Reverse(items)
            group x by x).ToDictionary((IGrouping<TacticsItems, TacticsItems> x) => x.Key, (IGrouping<TacticsItems, TacticsItems> x) => x.Count())) {
            TacticsItems tacticsItems = entry2.Key;
            TradeSellItem itemInstance2 = GetItemInstance();
            itemInstance2.Initialize(tacticsItems, entry2.Value);
            itemInstance2.EnableForSelling(merchant, OnItemSold);
            Grid.AddItem(itemInstance2);
        }
        NoItemsMessage.SetActive(this.items.Count == 0);
        yield return FadeIn(comesFromRight: true);
        Navigation.SetDirty();
    }

    public override void GoBack() {
        StartCoroutine(FadeOut(goesToRight: true));
        Window.ShowMain(comesFromRigth: false);
    }

    /// <summary>
    /// Stepping i back re-checks the card that shifted into slot i after a removal.
    /// </summary>
    private void CleanupPlayerStuff() {
        for (int i = 0; i < items.Count; i++) {
            if (!items[i].IsVisible) {
                items[i].gameObject.SetActive(value: false);
                sellItemPool.Add(items[i]);
                items.RemoveAt(i);
                i--;
            }
        }
    }

    private TradeSellItem GetItemInstance() {
        TradeSellItem tradeSellItem = null;
        if (sellItemPool.Count > 0) {
            tradeSellItem = sellItemPool.PopItem();
            tradeSellItem.gameObject.SetActive(value: true);
        } else {
            tradeSellItem = Object.Instantiate(ItemPrefab, ItemsRoot, worldPositionStays: false);
        }
        tradeSellItem.transform.SetSiblingIndex(items.Count);
        items.Add(tradeSellItem);
        return tradeSellItem;
    }

    protected override void Cleanup() {
        for (int i = 0; i < items.Count; i++) {
            items[i].gameObject.SetActive(value: false);
        }
        sellItemPool.AddRange(items);
        items.Clear();
        Grid.Clear();
    }

    /// <summary>
    /// Unlike buying, selling needs no affordability recheck; only a sold-out card changes the
    /// layout.
    /// </summary>
    private void OnItemSold(TradeItem item) {
        if (!item.IsVisible) {
            CanHaveFocus = false;
            StartCoroutine(Grid.ShowVisible(delegate {
                CleanupPlayerStuff();
                NoItemsMessage.SetActive(items.Count == 0);
                CanHaveFocus = true;
                Navigation.SetDirty();
            }));
        }
    }
}
