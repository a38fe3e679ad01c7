/*
 * Offers a deal whose acceptance pays antibiotics at once. On the next map update, the result is
 * drawn half an hour later. Either a random current-shift cop is killed and the unhappiest
 * remaining cop reports it, or two random cops gain happiness and the happiest of the others
 * reports it. The event ends on refusal, when no cop is left to report, or when the shift ends
 * with nobody on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class InYourFaceMission4 : InYourFaceBase
{
	public override void OnMapUpdate(Action<bool> callback = null)
	{
		switch (base.Choices.Count)
		{
		case 0:
			base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
			Message = TextDatabase.Localize(base.Id + "_TEXT1");
			ShowConfirmationWindow(1, delegate
			{
				callback(obj: true);
			});
			break;
		case 1:
			OnIYFResult();
			break;
		}
	}

	private void OnIYFResult()
	{
		DayManager.ScheduleAction(GameManager.State.HoursPassed + 0.5f, delegate
		{
			GetCops();
			List<Employee> list = base.CurrentShiftCops;
			// Even chance between the death result and the happiness result.
			bool flag = UnityEngine.Random.value < 0.5f;
			if (flag)
			{
				Employee randomItem = list.GetRandomItem();
				if (randomItem == null)
				{
					// No cop on shift yet, so it retries every half hour until the shift ends.
					if (!GameManager.State.ShiftFinished)
					{
						OnIYFResult();
					}
					else
					{
						IsDone = true;
					}
				}
				else
				{
					randomItem.Kill();
					list.Remove(randomItem);
					if (list.Count == 0)
					{
						IsDone = true;
						return;
					}
					// The list is non-empty here, so Min has a value. Find takes the first cop at
					// that happiness; for example, 3, 5, 3 picks the first 3.
					int minHappiness = list.Min((Employee cop) => cop.Stats.Happiness);
					Employee employee = list.Find((Employee cop) => cop.Stats.Happiness == minHappiness);
					// Both placeholders get the dead cop's first name.
					Message = string.Format(TextDatabase.Localize(base.Id + "_YES1_1"), randomItem.FirstName, randomItem.FirstName);
					BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(employee, Message, isReply: true);
					IsDone = true;
				}
			}
			else
			{
				Employee randomItem2 = list.GetRandomItem();
				Employee randomItem3 = list.GetRandomItem();
				if (randomItem2 == null || randomItem3 == null)
				{
					if (!GameManager.State.ShiftFinished)
					{
						OnIYFResult();
					}
					else
					{
						IsDone = true;
					}
				}
				else
				{
					list.Remove(randomItem2);
					list.Remove(randomItem3);
					randomItem2.Stats.ChangeHappiness(2);
					randomItem3.Stats.ChangeHappiness(2);
					if (list.Count == 0)
					{
						IsDone = true;
						return;
					}
					int maxHappiness = list.Max((Employee cop) => cop.Stats.Happiness);
					Employee employee2 = list.Find((Employee cop) => cop.Stats.Happiness == maxHappiness);
					Message = string.Format(TextDatabase.Localize(base.Id + "_YES1_2"), randomItem2.FirstName, randomItem3.FirstName);
					BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(employee2, Message, isReply: true);
					IsDone = true;
				}
			}
		});
	}

	public override void Accept()
	{
		base.Accept();
		ReceiveLoot();
	}

	private void ReceiveLoot()
	{
		string text = "LOOT_ANTIBIOTICS";
		// Added before the window opens, not when it closes.
		GameManager.State.Loot.Add(text);
		BaseWindowSingleton<GenericMessageWindow>.Instance.ShowReceivedLoot(text, title: null, base.Sender, null, delegate
		{
		}, true);
	}

	public override void Refuse()
	{
		base.Refuse();
		IsDone = true;
	}
}
