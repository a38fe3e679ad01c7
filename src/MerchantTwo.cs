/*
 * A merchant whose prices carry a surcharge only on weekends or from 17:00 in data time. The
 * surcharge is rolled and the stock rerolled at the end of each day.
 */
using System;
using UnityEngine;

public class MerchantTwo : Merchant
{
	public MerchantTwo()
	{
	}

	public MerchantTwo(int index, MerchantManager manager) : base(index, manager)
	{
	}

	protected override float GetMerchantMultiplier(int itemIndex)
	{
		if (base.IsGlobalEvent)
		{
			return 1f;
		}
		float multiplier = 1f;
		if (GameManager.State.IsWeekends)
		{
			multiplier += 0.01f * (float)this.PriceRise;
		}
		else if (GameUtilities.GameTimeToDataTime(GameManager.State.HoursPassed) >= 17f)
		{
			multiplier += 0.01f * (float)this.PriceRise;
		}
		return multiplier;
	}

	public override void ConcludeTheDay()
	{
		// Days whose remainder mod 7 is 5 or 6 roll a rise of 20 to 30, and other days 10 to 15.
		// For example, day 12 gives a remainder of 5, so it rolls the higher rise.
		bool isHighRiseDay = GameManager.State.Day % 7 > 4;
		if (isHighRiseDay)
		{
			this.PriceRise = UnityEngine.Random.Range(20, 31);
		}
		else
		{
			this.PriceRise = UnityEngine.Random.Range(10, 16);
		}
		for (int i = 0; i < base.ItemsAmount.Count; i++)
		{
			base.ItemsAmount[i] = UnityEngine.Random.Range(0, 16);
		}
	}

	/// <summary>
	/// A private field, so XmlSerializer does not save it.
	/// </summary>
	private int PriceRise;
}
