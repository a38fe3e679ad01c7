/// <summary>
/// Sale card whose price comes from the merchant, for loot or for an item depending on which
/// Initialize ran. Sell does nothing without a merchant, at zero price, or while a message plays.
/// Otherwise it pays the player, plays a sound, removes one unit from the player's state, tells the
/// merchant and starts the message coroutine.
/// </summary>
public class TradeSellItem : TradeItem {
    private System.Action<TradeItem> callback;

    private Merchant merchant;

    public void EnableForSelling(Merchant merchant, System.Action<TradeItem> callback) {
        this.merchant = merchant;
        this.callback = callback;
        if (lootId != null) {
            Price = merchant.GetLootSellPrice(lootId);
        } else {
            Price = merchant.GetItemSellPrice(item);
        }
    }

    public void Sell() {
        if (!(merchant == null) && Price != 0 && !showingMessage) {
            GameManager.State.Jack.EarnMoney(Price);
            SoundEffectManager.PlaySound("SellStuff");
            if (lootId != null) {
                GameManager.State.Loot.Remove(lootId);
                merchant.SellLoot(lootId);
            } else {
                GameManager.State.Inventory.Items.Remove(item);
                merchant.SellItem(item);
            }
            StartCoroutine(MessageCoroutine(callback));
        }
    }
}
