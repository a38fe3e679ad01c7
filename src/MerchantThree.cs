/*
 * A merchant with fixed opening hours and a weekly cycle. Prices creep up each day and both price
 * and stock reset on days that are multiples of 7. IsClosed checks the time of day in data-time
 * hours and the weekend state.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

public class MerchantThree : Merchant
{
	public MerchantThree()
	{
	}

	public MerchantThree(int index, MerchantManager manager) : base(index, manager)
	{
	}

	[XmlIgnore]
	private string BreakText
	{
		get
		{
			return TextDatabase.Localize("PostOfficeBreak", true);
		}
	}

	[XmlIgnore]
	private string EndWorkingDayTex
	{
		get
		{
			return TextDatabase.Localize("PostOfficeEndWorkingDay", true);
		}
	}

	[XmlIgnore]
	private string WeekendsText
	{
		get
		{
			return TextDatabase.Localize("PostOfficeWeekends", true);
		}
	}

	protected override float GetMerchantMultiplier(int itemIndex)
	{
		if (base.IsGlobalEvent)
		{
			return 1f;
		}
		float multiplier = 1f;
		multiplier += 0.01f * (float)this.EverydayRising;
		return multiplier;
	}

	public override void ConcludeTheDay()
	{
		// For example, after three non-restock days adding 7, 9 and 5, EverydayRising is 21 and
		// the multiplier is 1.21, until the next day divisible by 7 restores Supply.
		bool isRestockDay = GameManager.State.Day % 7 == 0;
		if (isRestockDay)
		{
			for (int i = 0; i < base.ItemsAmount.Count; i++)
			{
				base.ItemsAmount[i] = base.Supply[i];
			}
			this.EverydayRising = 0;
		}
		else
		{
			this.EverydayRising += UnityEngine.Random.Range(5, 11);
		}
	}

	/// <summary>
	/// Weekends take precedence over the hourly rules. The break runs from 11 up to 13, and it is
	/// closed from 17 on.
	/// </summary>
	public override bool IsClosed(out string closedText)
	{
		closedText = string.Empty;
		float dataTime = GameUtilities.GameTimeToDataTime(GameManager.State.HoursPassed);
		if (GameManager.State.IsWeekends)
		{
			closedText = this.WeekendsText;
			return true;
		}
		if (dataTime >= 11f && dataTime < 13f)
		{
			closedText = this.BreakText;
			return true;
		}
		if (dataTime >= 17f)
		{
			closedText = this.EndWorkingDayTex;
			return true;
		}
		return false;
	}

	/// <summary>
	/// A public field, so XmlSerializer saves it.
	/// </summary>
	public int EverydayRising;
}
