/*
 * After an accepted offer, an hour later a random current-shift cop is made to stay and every
 * current-shift cop loses 2 happiness. A random cop then reports it through the message list.
 * Reading that report ends the event and hands out a blank cassette, then a music cassette. With
 * no cop on shift it retries hourly until the shift ends, then gives up.
 */
using System;

public class InYourFaceMission8 : InYourFaceBase
{
	public override void OnMapUpdate(Action<bool> callback = null)
	{
		base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
		Message = TextDatabase.Localize(base.Id + "_TEXT1");
		ShowConfirmationWindow(1, delegate
		{
			callback(obj: true);
		});
	}

	public override void Accept()
	{
		base.Accept();
		OnIYFAccept();
	}

	private void OnIYFAccept()
	{
		DayManager.ScheduleAction(GameManager.State.HoursPassed + 1f, delegate
		{
			GetCops();
			Employee randomItem = CurrentShiftCops.GetRandomItem();
			if (randomItem == null)
			{
				if (!GameManager.State.ShiftFinished)
				{
					OnIYFAccept();
				}
				else
				{
					IsDone = true;
				}
			}
			else
			{
				randomItem.Stay();
				foreach (Employee currentShiftCop in CurrentShiftCops)
				{
					currentShiftCop.Stats.ChangeHappiness(-2);
				}
				// Drawn again, so the reporter may differ from the cop who stays.
				Employee currentCop = CurrentShiftCops.GetRandomItem();
				Message = string.Format(TextDatabase.Localize(base.Id + "_YES1"), "<b>" + randomItem.Surname + "</b>");
				MessageList.Instance.AddNewMessage(base.Title, currentCop.FullName, MessageItemTypes.Generic, delegate
				{
					BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(currentCop, Message, isReply: true, delegate
					{
						IsDone = true;
						ReceiveLoot();
					});
				});
			}
		});
	}

	private void ReceiveLoot()
	{
		// Each item is added before its window opens, and the second follows when the first window
		// closes.
		string LootToReceive = "LOOT_CASSETTESBLANK";
		GameManager.State.Loot.Add(LootToReceive);
		BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedLoot(LootToReceive, title: null, base.Sender, null, delegate
		{
			LootToReceive = "LOOT_CASSETTESMUSIC";
			GameManager.State.Loot.Add(LootToReceive);
			BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedLoot(LootToReceive, title: null, base.Sender, null, delegate
			{
			}, true);
		}, true);
	}

	public override void Refuse()
	{
		base.Refuse();
		IsDone = true;
	}
}
