/*
 * Owns the three merchants and the shared EventIndex that their prices read, where 0 means no
 * event, 1 is electricity and 2 is blizzard. Initialize builds a new game's merchants, while
 * OnDeserialization relinks loaded ones to this manager. The daily calls fan out to every
 * merchant. StartTheDay applies the fixed-day trade events before each merchant's own StartTheDay.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

public class MerchantManager
{
	public MerchantManager()
	{
		this.Merchants = new List<Merchant>();
	}

	/// <summary>
	/// Maps each subclass to its own element name, so XmlSerializer can restore the right merchant
	/// type.
	/// </summary>
	[XmlArrayItem(ElementName = "Merchant01", IsNullable = true, Type = typeof(MerchantOne))]
	[XmlArrayItem(ElementName = "Merchant02", IsNullable = true, Type = typeof(MerchantTwo))]
	[XmlArrayItem(ElementName = "Merchant03", IsNullable = true, Type = typeof(MerchantThree))]
	public List<Merchant> Merchants { get; set; }

	public int EventIndex { get; set; }

	public bool LootStorageOpened { get; set; }

	/// <summary>
	/// Scans merchants in order and stops at the first unlocked one. It returns false for an empty
	/// list.
	/// </summary>
	public bool AnyMerchantUnlocked
	{
		get
		{
			for (int i = 0; i < this.Merchants.Count; i++)
			{
				if (this.Merchants[i].Unlocked)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void Initialize()
	{
		this.Merchants.Add(new MerchantOne(1, this));
		this.Merchants.Add(new MerchantTwo(2, this));
		this.Merchants.Add(new MerchantThree(3, this));
	}

	public void OpenLootStorage()
	{
		this.LootStorageOpened = true;
	}

	public void OnDeserialization()
	{
		foreach (Merchant merchant in this.Merchants)
		{
			merchant.OnDeserialization(this);
		}
	}

	public void StartTheDay()
	{
		this.CheckElectricityEvent();
		this.CheckBlizzardEvent();
		foreach (Merchant merchant in this.Merchants)
		{
			merchant.StartTheDay();
		}
	}

	public void ConcludeTheDay()
	{
		foreach (Merchant merchant in this.Merchants)
		{
			merchant.ConcludeTheDay();
		}
	}

	public void CheckForSpecialConditions(string callType)
	{
		foreach (Merchant merchant in this.Merchants)
		{
			merchant.CheckForSpecialConditions(callType);
		}
	}

	/// <summary>
	/// The event only starts when the player closes the day-31 message, and it ends at the start of
	/// day 34.
	/// </summary>
	private void CheckElectricityEvent()
	{
		int electricityStartDay = 31;
		int electricityEndDay = 34;
		if (GameManager.State.Day == electricityStartDay)
		{
			DayManager.ScheduleAction(0f, delegate()
			{
				string title = TextDatabase.Localize("TradeEventElectricityTitle", true);
				string message = TextDatabase.Localize("TradeEventElectricityMessage", true);
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, null, message, AssetCategory.Loots, "TradeEventElectricity", string.Empty, MessageItemTypes.Generic, delegate
				{
					this.EventIndex = 1;
				}, null);
			});
		}
		else if (GameManager.State.Day == electricityEndDay)
		{
			this.EventIndex = 0;
		}
	}

	private void CheckBlizzardEvent()
	{
		int blizzardStartDay = 20;
		int blizzardEndDay = 24;
		if (GameManager.State.Day == blizzardStartDay)
		{
			DayManager.ScheduleAction(0f, delegate()
			{
				string title = TextDatabase.Localize("TradeEventBlizzardTitle", true);
				string message = TextDatabase.Localize("TradeEventBlizzardMessage", true);
				// Sets EventIndex to 2 and strips stock once the message is closed on day 20.
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, null, message, AssetCategory.Loots, "TradeEventBlizzard", string.Empty, MessageItemTypes.Generic, delegate
				{
					this.EventIndex = 2;
					foreach (Merchant merchant in this.Merchants)
					{
						merchant.EventBlizzard();
					}
				}, null);
			});
		}
		else if (GameManager.State.Day == blizzardEndDay)
		{
			this.EventIndex = 0;
		}
		else if (this.EventIndex == 2)
		{
			foreach (Merchant merchant in this.Merchants)
			{
				merchant.EventBlizzard();
			}
		}
	}
}
