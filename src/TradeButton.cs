/*
 * A top-panel button shown only once the loot storage is opened. It opens the trade window only
 * when a merchant is unlocked, or when there are items in the inventory or any loot.
 */
using UnityEngine;

public class TradeButton : TopButtonsBase
{
    public void OpenTradeWindow()
    {
        if (!GameManager.State.Merchants.LootStorageOpened) return;

        if (GameManager.State.Merchants.AnyMerchantUnlocked || 
            GameManager.State.Inventory.Items.Count > 0 || 
            GameManager.State.Loot.Count > 0)
        {
            BaseWindowSingleton<TradeWindow>.Instance.Show();
        }
    }

    public override void OnButtonShow()
    {
        gameObject.SetActive(GameManager.State.Merchants.LootStorageOpened);
    }
}
