/*
 * Base class for platinum side quests. Every path that closes the call also calls the finish
 * callback: true for loot storage and merchant unlocks, the quest result or an override for
 * reports, and false when the call is finished immediately. Reports come either as a message-list
 * entry the player opens or as a window shown at once. A merchant unlock can be delayed with
 * merchantIndex and delayBeforeMerchantUnlock, which OnUpdate counts down. Trade and friend
 * windows that follow reports open only while the shift is running.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlatinumSideQuest : SideQuest
{
	private Action<bool> finishCallback;

	/// <summary>
	/// One-based index into the merchant list; 0 means no delayed unlock.
	/// </summary>
	protected int merchantIndex;
	/// <summary>
	/// Countdown reduced by deltaTime; a value of 0 or less means no unlock is pending.
	/// </summary>
	protected float delayBeforeMerchantUnlock = -1f;

	public PlatinumSideQuest(SideQuestData data, Action<bool> finishCallback) : base(data)
	{
		this.finishCallback = finishCallback;
	}

	/// <summary>
	/// The quest times out when the shift ends.
	/// </summary>
	public override bool TimedOut => GameManager.State.ShiftFinished;

	public override bool IsCritical => false;

	public override Color Color => GameParametersDatabase.Instance.PlatinumSideQuestColor;

	protected override void OnOfficersArrived()
	{
		CalculateTheResult();
		ShowReportMessage(null);
	}

	public virtual bool TrySendCops(Action sendCallback, List<Resource> cops)
	{
		return true;
	}

	protected override void OnUpdate(float deltaTime)
	{
		base.OnUpdate(deltaTime);

		// Fires only once, because after the unlock the delay is no longer positive.
		if (merchantIndex != 0 && delayBeforeMerchantUnlock > 0)
		{
			delayBeforeMerchantUnlock -= deltaTime;

			if (delayBeforeMerchantUnlock <= 0)
			{
				UnlockMerchant(merchantIndex);
			}
		}
	}

	protected void OpenLootStorage()
	{
		FinishCall();
		finishCallback(true);

		MessageList.Instance.AddNewMessage(Location.Name, Name, MessageType, () =>
		{
			BaseWindowSingleton<SideQuestReportWindow>.Instance.Show(this, () =>
			{
				GameManager.State.Merchants.OpenLootStorage();

				// The trade window opens only if there is inventory or loot to trade.
				if (GameManager.State.Inventory.Items.Count > 0 ||
					GameManager.State.Loot.Count > 0)
				{
					if (!GameManager.State.ShiftFinished)
					{
						BaseWindowSingleton<TradeWindow>.Instance.Show();
					}
				}
			});
		});
	}

	protected void UnlockMerchant(int merchantIndex)
	{
		FinishCall();

		finishCallback(true);
		OnMerchantUnlocked();

		BaseWindowSingleton<SideQuestReportWindow>.Instance.Show(this, () =>
		{
			GameManager.State.Merchants.Merchants[merchantIndex - 1].Unlocked = true;

			if (!GameManager.State.ShiftFinished)
			{
				if (GameManager.State.Merchants.LootStorageOpened)
				{
					BaseWindowSingleton<TradeWindow>.Instance.Show();
				}
			}
		});
	}

	protected virtual void OnMerchantUnlocked()
	{
	}

	protected void ShowReportMessage(Action afterReportCallback = null, bool overrideSuccess = false)
	{
		FinishCall();
		finishCallback(IsSuccessfull || overrideSuccess);

		MessageList.Instance.AddNewMessage(Location.Name, Name, MessageType, () =>
		{
			BaseWindowSingleton<SideQuestReportWindow>.Instance.Show(this, afterReportCallback);
		});
	}

	protected void ShowReport(Action afterReportCallback, bool overrideSuccess = false)
	{
		FinishCall();
		finishCallback(IsSuccessfull || overrideSuccess);

		BaseWindowSingleton<SideQuestReportWindow>.Instance.Show(this, afterReportCallback);
	}

	protected override void FinishCallImmediately()
	{
		base.FinishCallImmediately();
		finishCallback(false);
	}
}
