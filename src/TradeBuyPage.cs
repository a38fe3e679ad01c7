/*
 * Builds the buy page for one merchant: one card per stocked loot id or item, loot first, each
 * list reversed, placed through the animated grid. Cards are pooled. GetItemInstance reuses a card
 * or instantiates one, Cleanup deactivates every card and returns it to the pool, and hidden cards
 * are recycled after a grid reflow. After each purchase the other cards recheck whether the player
 * can afford them. A sold-out card starts the reflow, and the page can't take focus until it ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradeBuyPage : TradeWindowPage {
    [SerializeField]
    private TextMeshProUGUI Title;

    [SerializeField]
    private TradeBuyItem ItemPrefab;

    [SerializeField]
    private Transform ItemsRoot;

    [SerializeField]
    private TradeAnimatedGrid Grid;

    [SerializeField]
    private GameObject NoItemsMessage;

    [SerializeField]
    private UIGroupNavigation Navigation;

    /// <summary>
    /// Active cards in grid order; GetItemInstance also sets each card's sibling index under
    /// ItemsRoot to its position in this list.
    /// </summary>
    private List<TradeBuyItem> items = new List<TradeBuyItem>();

    private List<TradeBuyItem> sellItemPool = new List<TradeBuyItem>();

    public IEnumerator Show(Merchant merchant) {
        Title.text = TextDatabase.Localize("Purchase") + ": " + merchant.Name;
        List<TacticsItems> stockedItems = new List<TacticsItems>();
        List<string> stockedLoots = new List<string>();
        foreach (MerchantData item in merchant.Items) {
            if (!string.IsNullOrEmpty(item.LootId)) {
                if (merchant.GetLootAmount(item.LootId) > 0) {
                    stockedLoots.Add(item.LootId);
                }
            } else if (merchant.GetItemAmount(item.Item) > 0) {
                stockedItems.Add(item.Item);
            }
        }
        stockedLoots = Enumerable.Reverse(stockedLoots).ToList();
        foreach (string lootId in stockedLoots) {
            TradeBuyItem itemInstance = GetItemInstance();
            // The count starts at zero here; EnableForBuying then sets the merchant's stock amount
            // and the price.
            itemInstance.Initialize(lootId, 0);
            itemInstance.EnableForBuying(merchant, OnItemBought);
            Grid.AddItem(itemInstance);
        }
        stockedItems = Enumerable.Reverse(stockedItems).ToList();
        foreach (TacticsItems tacticsItems in stockedItems) {
            TradeBuyItem itemInstance2 = GetItemInstance();
            itemInstance2.Initialize(tacticsItems, 0);
            itemInstance2.EnableForBuying(merchant, OnItemBought);
            Grid.AddItem(itemInstance2);
        }
        NoItemsMessage.SetActive(items.Count == 0);
        yield return FadeIn(comesFromRight: false);
        Navigation.SetDirty();
    }

    public override void GoBack() {
        StartCoroutine(FadeOut(goesToRight: false));
        Window.ShowMain(comesFromRigth: true);
    }

    /// <summary>
    /// Runs after the grid has dropped hidden cards from its own lists, so both sides agree.
    /// Stepping i back re-checks the card that shifted into slot i.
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

    private TradeBuyItem GetItemInstance() {
        TradeBuyItem tradeBuyItem = null;
        if (sellItemPool.Count > 0) {
            tradeBuyItem = sellItemPool.PopItem();
            tradeBuyItem.gameObject.SetActive(value: true);
        } else {
            tradeBuyItem = Object.Instantiate(ItemPrefab, ItemsRoot, worldPositionStays: false);
        }
        tradeBuyItem.transform.SetSiblingIndex(items.Count);
        items.Add(tradeBuyItem);
        return tradeBuyItem;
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
    /// Only visible cards recheck money, because the amount just spent can make other cards
    /// unaffordable. Focus stays blocked until the reflow callback has recycled the cards and
    /// refreshed navigation.
    /// </summary>
    private void OnItemBought(TradeItem item) {
        foreach (TradeBuyItem card in items) {
            if (card.IsVisible) {
                card.CheckMoney();
            }
        }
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
