/// <summary>
/// Purchase card that takes its price and stock from a merchant, for loot or for an item depending
/// on which Initialize ran. Buy refuses when the player can't afford the price or a message is
/// playing. Otherwise it pays, adds the goods to the player's state, tells the merchant and runs
/// the shared message coroutine, which reports back through the stored callback. CheckMoney makes
/// unaffordable cards non-interactable.
/// </summary>
public class TradeBuyItem : TradeItem {
    private System.Action<TradeItem> callback;

    private Merchant merchant;

    public void EnableForBuying(Merchant merchant, System.Action<TradeItem> callback) {
        this.callback = callback;
        this.merchant = merchant;
        if (lootId != null) {
            Price = merchant.GetLootBuyPrice(lootId);
            Count = merchant.GetLootAmount(lootId);
        } else {
            Price = merchant.GetItemBuyPrice(item);
            Count = merchant.GetItemAmount(item);
        }
        CheckMoney();
    }

    public void Buy() {
        if (Price > GameManager.State.Jack.Money || showingMessage) {
            return;
        }
        GameManager.State.Jack.SpendMoney(Price);
        if (lootId != null) {
            GameManager.State.Loot.Add(lootId);
            merchant.BuyLoot(lootId);
        } else {
            GameManager.State.Inventory.Items.Add(item);
            merchant.BuyItem(item);
        }
        StartCoroutine(MessageCoroutine(callback));
    }

    public void CheckMoney() {
        if (GameManager.State.Jack.Money < Price) {
            ShowNoEnoughMoneyMessage();
            Interactable = false;
        }
    }
}
