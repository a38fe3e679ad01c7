/*
 * A merchant whose prices rise when related police calls occur. CheckForSpecialConditions marks
 * drug or robbery activity from call codes during the day. ConcludeTheDay, but only once the
 * merchant is unlocked, turns those marks into compounding price rises, rerolls stock and counts
 * down DaysClosed. The lookup lists are rebuilt in both constructors because they are not
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class MerchantOne : Merchant
{
	public MerchantOne()
	{
		this.DrugLoots = new List<string>
		{
			"LOOT_MARIJUANA",
			"LOOT_COCAINE",
			"LOOT_HEROIN"
		};
		this.RobberyRelatedCalls = new List<string>
		{
			"5-49",
			"5-51",
			"5-52",
			"5-53",
			"5-54",
			"5-56",
			"5-61",
			"5-77"
		};
		this.DrugRelatedCalls = new List<string>
		{
			"5-62",
			"5-63",
			"5-64",
			"5-65",
			"5-66"
		};
	}

	/// <summary>
	/// Chains to the base constructor for the items and stock, then sets the same lookup lists as
	/// the parameterless constructor.
	/// </summary>
	public MerchantOne(int index, MerchantManager manager) : base(index, manager)
	{
		this.DrugLoots = new List<string>
		{
			"LOOT_MARIJUANA",
			"LOOT_COCAINE",
			"LOOT_HEROIN"
		};
		this.RobberyRelatedCalls = new List<string>
		{
			"5-49",
			"5-51",
			"5-52",
			"5-53",
			"5-54",
			"5-56",
			"5-61",
			"5-77"
		};
		this.DrugRelatedCalls = new List<string>
		{
			"5-62",
			"5-63",
			"5-64",
			"5-65",
			"5-66"
		};
	}

	public int DaysClosed { get; set; }

	/// <summary>
	/// Not serialized, so a mark made during the day is lost if the game is saved and reloaded
	/// before the day ends.
	/// </summary>
	[XmlIgnore]
	public bool DrugCatched { get; set; }

	public int DrugPriceRise { get; set; }

	[XmlIgnore]
	public bool RobberyCatched { get; set; }

	public int LootPriceRise { get; set; }

	[XmlIgnore]
	private string LootPriceRiseTitle
	{
		get
		{
			return TextDatabase.Localize("BlackMarketLootPriceRiseTitle", true);
		}
	}

	[XmlIgnore]
	private string LootPriceRiseText
	{
		get
		{
			return TextDatabase.Localize("BlackMarketLootPriceRise", true);
		}
	}

	[XmlIgnore]
	private string DrugsPriceRiseTitle
	{
		get
		{
			return TextDatabase.Localize("BlackMarketDrugPriceRiseTitle", true);
		}
	}

	[XmlIgnore]
	private string DrugsPriceRiseText
	{
		get
		{
			return TextDatabase.Localize("BlackMarketDrugPriceRise", true);
		}
	}

	/// <summary>
	/// Drug loots get both rises, while every other item gets only the loot rise. For example, a
	/// DrugPriceRise of 25 and a LootPriceRise of 12 give 1.37 for drugs and 1.12 for the rest.
	/// During a global event the multiplier is always 1.
	/// </summary>
	protected override float GetMerchantMultiplier(int itemIndex)
	{
		if (base.IsGlobalEvent)
		{
			return 1f;
		}
		float multiplier = 1f;
		string lootId = base.Items[itemIndex].LootId;
		if (!string.IsNullOrEmpty(lootId) && this.DrugLoots.Contains(lootId))
		{
			multiplier += 0.01f * (float)this.DrugPriceRise;
		}
		multiplier += 0.01f * (float)this.LootPriceRise;
		return multiplier;
	}

	public override void CheckForSpecialConditions(string callType)
	{
		if (!this.DrugCatched && this.DrugRelatedCalls.Contains(callType))
		{
			this.DrugCatched = true;
		}
		if (!this.RobberyCatched && this.RobberyRelatedCalls.Contains(callType))
		{
			this.RobberyCatched = true;
		}
	}

	public override void ConcludeTheDay()
	{
		if (!base.Unlocked)
		{
			return;
		}
		// Each day with a drug call adds 20 to 30 percent on top of the previous rise, and a day
		// without one resets it to 0.
		if (this.DrugCatched)
		{
			this.DrugPriceRise += UnityEngine.Random.Range(20, 31);
		}
		else
		{
			this.DrugPriceRise = 0;
		}
		if (this.RobberyCatched)
		{
			this.LootPriceRise += UnityEngine.Random.Range(10, 16);
		}
		else
		{
			this.LootPriceRise = 0;
		}
		for (int i = 0; i < base.ItemsAmount.Count; i++)
		{
			// The stock is rerolled to 0 through 15 per item, ignoring Supply.
			base.ItemsAmount[i] = UnityEngine.Random.Range(0, 16);
		}
		this.DrugCatched = false;
		this.RobberyCatched = false;
		if (this.DaysClosed > 0)
		{
			this.DaysClosed--;
		}
	}

	/// <summary>
	/// Returns one title-and-text pair for each rise that is non-zero.
	/// </summary>
	public override List<List<string>> GetIndividualEventMessages()
	{
		List<List<string>> list = new List<List<string>>();
		if (this.DrugPriceRise != 0)
		{
			list.Add(new List<string>
			{
				this.DrugsPriceRiseTitle,
				this.DrugsPriceRiseText
			});
		}
		if (this.LootPriceRise != 0)
		{
			list.Add(new List<string>
			{
				this.LootPriceRiseTitle,
				this.LootPriceRiseText
			});
		}
		return list;
	}

	public override bool IsClosed(out string closedText)
	{
		closedText = string.Empty;
		if (this.DaysClosed > 0)
		{
			closedText = TextDatabase.Localize("SIDE14_BlackMarketClosedText", true);
		}
		return this.DaysClosed > 0;
	}

	[XmlIgnore]
	private List<string> DrugLoots;

	[XmlIgnore]
	private List<string> RobberyRelatedCalls;

	[XmlIgnore]
	private List<string> DrugRelatedCalls;
}
