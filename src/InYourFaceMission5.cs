/*
 * Offers a job, and an hour after acceptance it either goes wrong or pays out. With a 25% chance
 * and a free cop, every current-shift cop loses 4 happiness and one cop reports it. Otherwise the
 * messenger reports success. Once that window closes, the player gets one or two distinct random
 * loot items, followed by a 20% chance of 100 to 500 in money.
 */
using System;
using System.Collections.Generic;

public class InYourFaceMission5 : InYourFaceBase
{
	/// <summary>
	/// Pool of nine loot ids. Drawn items are removed, so one instance cannot hand out the same
	/// item twice.
	/// </summary>
	private List<string> PossibleLoot;

	public InYourFaceMission5()
	{
		List<string> loots = new List<string>();
		loots.Add("LOOT_CIGARETTES");
		loots.Add("LOOT_TOBACCO");
		loots.Add("LOOT_BOOTS");
		loots.Add("LOOT_CHOCOLATE");
		loots.Add("LOOT_TOILETPAPER");
		loots.Add("LOOT_WHISKEY");
		loots.Add("LOOT_ARMAGNAC");
		loots.Add("LOOT_CASSETTESMUSIC");
		loots.Add("LOOT_VHSMOVIE");
		PossibleLoot = loots;
	}

	public override void OnMapUpdate(Action<bool> callback = null)
	{
		// Shown on each map update, with no check of earlier choices.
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
		DayManager.ScheduleAction(GameManager.State.HoursPassed + 1f, delegate
		{
			bool troubleHappens = UnityEngine.Random.value < 0.25f;
			List<Employee> availableCops = GetAvailableCops();
			if (troubleHappens && availableCops.Count > 0)
			{
				Employee currentCop = availableCops.GetRandomItem();
				Message = TextDatabase.Localize(base.Id + "_YES1_1");
				foreach (Employee currentShiftCop in CurrentShiftCops)
				{
					currentShiftCop.Stats.ChangeHappiness(-4);
				}
				BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(currentCop, Message, isReply: true, delegate
				{
					IsDone = true;
				});
			}
			else
			{
				base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
				Message = TextDatabase.Localize(base.Id + "_YES1_2");
				ShowWindow(base.Sender, Message, 2, delegate
				{
					IsDone = true;
					// Even odds between one and two items.
					int amount = ((!(UnityEngine.Random.value < 0.5f)) ? 2 : 1);
					ReceiveRandomLoot(amount, delegate
					{
						if (UnityEngine.Random.value < 0.2f)
						{
							// Range with ints excludes the upper bound, so the sum is 100 to 500.
							int value = UnityEngine.Random.Range(100, 501);
							Message = string.Format(TextDatabase.Localize("MoneyRecievedMessage"), GameUtilities.FormatMoney(value));
							GameManager.State.Jack.EarnMoney(value);
							BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(base.Title, base.Sender, Message, AssetCategory.Messages, "IllegalMoney", value, "Illegal Money");
						}
					});
				});
			}
		});
	}

	private void ReceiveRandomLoot(int count, Action callback)
	{
		// Zero or less ends the chain and runs callback. Each step waits for its window to close
		// before drawing the next item.
		if (count <= 0)
		{
			callback();
			return;
		}
		string randomItem = PossibleLoot.GetRandomItem();
		GameManager.State.Loot.Add(randomItem);
		PossibleLoot.Remove(randomItem);
		BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedLoot(randomItem, title: null, base.Sender, null, delegate
		{
			ReceiveRandomLoot(count - 1, callback);
		}, true);
	}

	public override void Refuse()
	{
		base.Refuse();
		IsDone = true;
	}
}
