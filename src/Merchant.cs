/*
 * Base shop model whose stock lists run parallel to the item records that MerchantDatabase returns
 * for its Index: items[i], Supply[i] and ItemsAmount[i] all describe the same goods. Loot ids or
 * tactics items are turned into list positions by linear search, and prices come from the record's
 * base price times the event, extra and per-merchant multipliers. Subclasses add their own
 * pricing, daily restocking and opening hours through the virtual hooks. The manager reference
 * supplies the shared EventIndex. After XML loading, OnDeserialization has to run before any price
 * or item lookup, because manager and items are not saved.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class Merchant
{
	/// <summary>
	/// Used by XmlSerializer, which needs a parameterless constructor. The manager and items stay
	/// unset until OnDeserialization runs.
	/// </summary>
	public Merchant()
	{
		this.Supply = new List<int>();
		this.ItemsAmount = new List<int>();
	}

	public Merchant(int index, MerchantManager manager)
	{
		this.Index = index;
		this.manager = manager;
		this.items = MerchantDatabase.Instance.GetMerchantItems(this.Index);
		this.Supply = new List<int>();
		foreach (MerchantData merchantData in this.items)
		{
			this.Supply.Add(merchantData.Supply);
		}
		// Copying Supply makes the starting stock equal to each record's supply, while Supply
		// itself stays as the restock target.
		this.ItemsAmount = new List<int>(this.Supply);
	}

	public int Index { get; set; }

	public List<int> Supply { get; set; }

	public List<int> ItemsAmount { get; set; }

	public List<int> EventRemovedItems { get; set; }

	public bool Unlocked { get; set; }

	public bool Introduced { get; set; }

	[XmlIgnore]
	public string Name
	{
		get
		{
			return MerchantDatabase.GetName(this.Index);
		}
	}

	[XmlIgnore]
	public Sprite Portrait
	{
		get
		{
			return MerchantDatabase.GetPortrait(this.Index);
		}
	}

	[XmlIgnore]
	public Sprite ButtonPortrait
	{
		get
		{
			return MerchantDatabase.GetButtonPortrait(this.Index);
		}
	}

	[XmlIgnore]
	public Sprite ButtonBackground
	{
		get
		{
			return MerchantDatabase.GetButtonBackground(this.Index);
		}
	}

	[XmlIgnore]
	public virtual string Message
	{
		get
		{
			return MerchantDatabase.GetEventMessage(this.Index, this.manager.EventIndex);
		}
	}

	[XmlIgnore]
	public List<MerchantData> Items
	{
		get
		{
			return this.items;
		}
	}

	[XmlIgnore]
	public bool IsGlobalEvent
	{
		get
		{
			return this.manager.EventIndex > 0;
		}
	}

	public virtual void OnDeserialization(MerchantManager manager)
	{
		this.manager = manager;
		this.items = MerchantDatabase.Instance.GetMerchantItems(this.Index);
	}

	public int GetLootBuyPrice(string lootId)
	{
		return this.GetBuyPrice(this.GetLootIndex(lootId));
	}

	public int GetLootSellPrice(string lootId)
	{
		return this.GetSellPrice(this.GetLootIndex(lootId));
	}

	public int GetLootAmount(string lootId)
	{
		int lootIndex = this.GetLootIndex(lootId);
		return (lootIndex == -1) ? 0 : this.ItemsAmount[lootIndex];
	}

	/// <summary>
	/// The id must be stocked by this merchant: a missing id gives index -1, and the list access
	/// throws. Nothing stops the stock from going negative.
	/// </summary>
	public void BuyLoot(string lootId, int count = 1)
	{
		int lootIndex = this.GetLootIndex(lootId);
		this.ItemsAmount[lootIndex] -= count;
	}

	public void SellLoot(string lootId, int count = 1)
	{
		int lootIndex = this.GetLootIndex(lootId);
		this.ItemsAmount[lootIndex] += count;
	}

	public int GetItemBuyPrice(TacticsItems item)
	{
		return this.GetBuyPrice(this.GetItemIndex(item));
	}

	public int GetItemSellPrice(TacticsItems item)
	{
		return this.GetSellPrice(this.GetItemIndex(item));
	}

	public int GetItemAmount(TacticsItems item)
	{
		int itemIndex = this.GetItemIndex(item);
		return (itemIndex == -1) ? 0 : this.ItemsAmount[itemIndex];
	}

	public void BuyItem(TacticsItems item, int count = 1)
	{
		int itemIndex = this.GetItemIndex(item);
		this.ItemsAmount[itemIndex] -= count;
	}

	public void SellItem(TacticsItems item, int count = 1)
	{
		int itemIndex = this.GetItemIndex(item);
		this.ItemsAmount[itemIndex] += count;
	}

	private int GetLootIndex(string lootId)
	{
		for (int i = 0; i < this.items.Count; i++)
		{
			if (this.items[i].LootId == lootId)
			{
				return i;
			}
		}
		return -1;
	}

	private int GetItemIndex(TacticsItems item)
	{
		for (int i = 0; i < this.items.Count; i++)
		{
			if (this.items[i].Item == item)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// A sold-out item reports a price of 0. EventMultipliers is indexed from zero, so EventIndex 1
	/// reads element 0. For example, a base price of 100 with an event multiplier of 1.5, no extra
	/// multiplier and a merchant multiplier of 1.2 rounds to 180.
	/// </summary>
	private int GetBuyPrice(int index)
	{
		if (index == -1)
		{
			return 0;
		}
		if (this.ItemsAmount[index] == 0)
		{
			return 0;
		}
		MerchantData merchantData = this.items[index];
		float eventMultiplier = 1f;
		if (this.manager.EventIndex > 0)
		{
			eventMultiplier = merchantData.EventMultipliers[this.manager.EventIndex - 1];
		}
		float extraMultiplier = 1f;
		if (this.itemExtraMultiplier.ContainsKey(index))
		{
			extraMultiplier = this.itemExtraMultiplier[index];
		}
		float merchantMultiplier = this.GetMerchantMultiplier(index);
		return Mathf.RoundToInt((float)merchantData.BuyPrice * eventMultiplier * extraMultiplier * merchantMultiplier);
	}

	/// <summary>
	/// Unlike buying, selling ignores stock and leaves out the per-item extra multiplier.
	/// </summary>
	private int GetSellPrice(int index)
	{
		if (index == -1)
		{
			return 0;
		}
		MerchantData merchantData = this.items[index];
		float eventMultiplier = 1f;
		if (this.manager.EventIndex > 0)
		{
			eventMultiplier = merchantData.EventMultipliers[this.manager.EventIndex - 1];
		}
		float merchantMultiplier = this.GetMerchantMultiplier(index);
		return Mathf.RoundToInt((float)merchantData.SellPrice * eventMultiplier * merchantMultiplier);
	}

	/// <summary>
	/// The multiplier is keyed by list position. It sits in a private field, so XmlSerializer does
	/// not save it.
	/// </summary>
	public void SetItemExtraMultiplier(TacticsItems item, float multiplier)
	{
		int itemIndex = this.GetItemIndex(item);
		this.itemExtraMultiplier[itemIndex] = multiplier;
	}

	public virtual List<List<string>> GetIndividualEventMessages()
	{
		return null;
	}

	protected virtual float GetMerchantMultiplier(int itemIndex)
	{
		return 1f;
	}

	public virtual void CheckForSpecialConditions(string callType)
	{
	}

	public virtual void StartTheDay()
	{
	}

	public virtual void ConcludeTheDay()
	{
	}

	/// <summary>
	/// The removed positions are chosen once, as items.Count / 2 entries (for example 3 of 7), and
	/// saved in EventRemovedItems. Later calls and reloads reapply the same set.
	/// </summary>
	public void EventBlizzard()
	{
		if (this.EventRemovedItems == null || this.EventRemovedItems.Count == 0)
		{
			this.EventRemovedItems = new List<int>();
			List<MerchantData> randomItems = this.items.GetRandomItems(this.items.Count / 2);
			for (int i = 0; i < randomItems.Count; i++)
			{
				MerchantData merchantData = randomItems[i];
				int itemIndex;
				if (!string.IsNullOrEmpty(merchantData.LootId))
				{
					itemIndex = this.GetLootIndex(merchantData.LootId);
				}
				else
				{
					itemIndex = this.GetItemIndex(merchantData.Item);
				}
				this.EventRemovedItems.Add(itemIndex);
			}
		}
		for (int j = 0; j < this.EventRemovedItems.Count; j++)
		{
			int itemIndex = this.EventRemovedItems[j];
			if (this.Items[itemIndex].Item != TacticsItems.None)
			{
				GameManager.State.Inventory.SetUnavailableInShiftShop(this.Items[itemIndex].Item, true);
			}
			// Stock is zeroed on each call because the subclasses' ConcludeTheDay refills
			// ItemsAmount. Without this daily call the removed goods would come back during the
			// blizzard.
			this.ItemsAmount[itemIndex] = 0;
		}
	}

	public virtual bool IsClosed(out string closedText)
	{
		closedText = string.Empty;
		return false;
	}

	private MerchantManager manager;

	protected List<MerchantData> items = new List<MerchantData>();

	private Dictionary<int, float> itemExtraMultiplier = new Dictionary<int, float>();
}
