/*
 * Fills the storage page with one pooled TradeItem row for each distinct loot ID and each distinct
 * equipment entry, with its count, then shows the page. Rows come from GetPlayerStuff, which
 * reuses pooled instances before instantiating the prefab. They go back to the pool through
 * Cleanup, which OnStorageClosed or the base fade-out reaches. Whether any merchant is unlocked
 * decides how the page appears and what GoBack does: return to the main page, or close the window.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TradeStoragePage : TradeWindowPage {
	[SerializeField]
	private TradeItem ItemPrefab;

	[SerializeField]
	private Transform ItemsRoot;

	[SerializeField]
	private UITextLocalizer CloseButtonText;

	[SerializeField]
	private GameObject NoItemsMessage;

	[SerializeField]
	private UIGroupNavigation Navigation;

	public IEnumerator Show() {
		// The state lists are copied before grouping. Reversing before GroupBy makes groups come
		// out in order of each key's last occurrence, and the counts stay the same: [a, b, b]
		// reverses to [b, b, a], giving b→2 and a→1.
		var lootInStorage = new System.Collections.Generic.List<string>(GameManager.State.Loot);
		var itemNumbers = lootInStorage
			.AsEnumerable()
			.Reverse()
			.GroupBy(x => x)
			.ToDictionary(x => x.Key, x => x.Count());
		foreach (var id in itemNumbers.Keys) {
			var i = GetPlayerStuff();
			i.Initialize(id, itemNumbers[id]);
		}

		var equipmentInBackpack = new System.Collections.Generic.List<TacticsItems>(GameManager.State.Inventory.Items);
		var equipmentNumbers = equipmentInBackpack
			.AsEnumerable()
			.Reverse()
			.GroupBy(x => x)
			.ToDictionary(x => x.Key, x => x.Count());
		foreach (var eq in equipmentNumbers.Keys) {
			var i = GetPlayerStuff();
			i.Initialize(eq, equipmentNumbers[eq]);
		}

		// Checked after both loops, so the message shows only when there is neither loot nor
		// equipment.
		NoItemsMessage.SetActive(this.items.Count == 0);

		if (GameManager.State.Merchants.AnyMerchantUnlocked) {
			CloseButtonText.SetId("Back");
			yield return FadeIn(false);
		} else {
			CloseButtonText.SetId("Close");
			ShowImmediately();
		}
		Navigation.SetDirty();

	}

	private void CleanupPlayerStuff() {
		// The loop moves forward while removing, so i steps back after each RemoveAt; otherwise
		// the item that shifts into slot i would be skipped.
		for (var i = 0; i < this.items.Count; i++) {
			if (!this.items[i].IsVisible) {
				this.items[i].gameObject.SetActive(false);
				itemPool.Add(this.items[i]);
				items.RemoveAt(i);
				--i;
			}
		}
	}

	System.Collections.Generic.List<TradeItem> items = new System.Collections.Generic.List<TradeItem>();
	System.Collections.Generic.List<TradeItem> itemPool = new System.Collections.Generic.List<TradeItem>();
	private TradeItem GetPlayerStuff() {
		TradeItem item = null;
		if (itemPool.Count > 0) {
			item = itemPool.PopItem();
			item.gameObject.SetActive(true);
		} else {
			item = Instantiate(this.ItemPrefab, this.ItemsRoot, false);
		}
		// Keeps hierarchy order matching the items list, because a reused pooled object may sit
		// anywhere among its siblings.
		item.transform.SetSiblingIndex(this.items.Count);
		this.items.Add(item);
		return item;
	}

	protected override void Cleanup() {
		for (var i = 0; i < this.items.Count; i++) {
			this.items[i].gameObject.SetActive(false);
		}
		itemPool.AddRange(this.items);
		items.Clear();
	}

	public void OnStorageClosed() {
		Cleanup();
	}

	public override void GoBack() {
		if (GameManager.State.Merchants.AnyMerchantUnlocked) {
			StartCoroutine(FadeOut(false));
			Window.ShowMain(true);
		} else {
			Window.Close();
		}
	}
}
