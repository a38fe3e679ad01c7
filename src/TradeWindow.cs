/*
 * Singleton trade window that owns the main, sell, buy and storage pages and runs each page's show
 * coroutine on itself. Show opens on the main page when any merchant is unlocked, and otherwise
 * goes straight to storage.
 */
using UnityEngine;

public class TradeWindow : BaseWindowSingleton<TradeWindow> {
	[SerializeField, Space]
	private TradeMainPage MainPage;

	[SerializeField]
	private TradeSellPage SellPage;

	[SerializeField]
	private TradeBuyPage BuyPage;

	[SerializeField]
	private TradeStoragePage StoragePage;

	public void Show() {
		Open();
		SellPage.gameObject.SetActive(false);
		BuyPage.gameObject.SetActive(false);
		if (GameManager.State.Merchants.AnyMerchantUnlocked) {
			StoragePage.gameObject.SetActive(false);
			StartCoroutine(MainPage.Show(true, false));
		} else {
			MainPage.gameObject.SetActive(false);
			StartCoroutine(StoragePage.Show());
		}
	}

	public void ShowStorage() {
		StartCoroutine(StoragePage.Show());
	}

	public void ShowSell(Merchant merchant) {
		StartCoroutine(SellPage.Show(merchant));
	}

	public void ShowBuy(Merchant merchant) {
		StartCoroutine(BuyPage.Show(merchant));
	}

	public void ShowMain(bool comesFromRigth) {
		StartCoroutine(MainPage.Show(false, comesFromRigth));
	}

	protected override void OnClose() {
		// Storage rows return to the pool only when the storage page is active as the window
		// closes.
		if (this.StoragePage.gameObject.activeSelf) {
			StoragePage.OnStorageClosed();
		}
	}
}
