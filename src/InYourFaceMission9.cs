/*
 * Runs over two map updates: first an offer, then on the next update a messenger note that pays
 * MoneyYes of the first choice when its window closes. With an even chance, it also schedules the
 * firing of the most professional current-shift cop at the day-length hour. That cop then sends a
 * message whose closing ends the event; otherwise the event ends at once.
 */
using System;
using System.Linq;

public class InYourFaceMission9 : InYourFaceBase
{
	public override void OnMapUpdate(Action<bool> callback = null)
	{
		if (base.Choices.Count == 0)
		{
			base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
			Message = TextDatabase.Localize(base.Id + "_TEXT1");
			ShowConfirmationWindow(1, delegate
			{
				callback(obj: true);
			});
			return;
		}
		if (base.Choices.Count == 1)
		{
			base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
			Message = TextDatabase.Localize(base.Id + "_YES1_1");
			MessageList.Instance.AddNewMessage(base.Title, base.Sender, MessageItemTypes.Generic, delegate
			{
				ShowWindow(base.Sender, Message, 2, delegate
				{
					int moneyYes = base.Data.Choices[0].MoneyYes;
					GameManager.State.Jack.EarnMoney(moneyYes);
					Message = string.Format(TextDatabase.Localize("MoneyRecievedMessage"), GameUtilities.FormatMoney(moneyYes));
					BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(base.Title, base.Sender, Message, AssetCategory.Messages, "IllegalMoney", moneyYes, "Illegal Money");
				});
			});
			// Half of the time the payout is followed by a firing.
			if (UnityEngine.Random.value < 0.5f)
			{
				// The other events pass HoursPassed plus an offset as the hour; this one passes
				// the day length alone.
				float day = GameManager.State.DayLengthInHours;
				DayManager.ScheduleAction(day, delegate
				{
					GetCops();
					// Max needs at least one current-shift cop; an empty shift ends in the null check below.
					int maxProfessionalism = CurrentShiftCops.Count == 0 ? 0 : CurrentShiftCops.Max((Employee cop) => cop.Stats.Professionalism);
					// Find picks the first cop at the maximum; for example, 3, 7, 7 selects the
					// first 7. With an empty shift it finds nothing.
					Employee copWithMaxPrfessionalism = CurrentShiftCops.Find((Employee cop) => cop.Stats.Professionalism == maxProfessionalism);
					if (copWithMaxPrfessionalism == null)
					{
						IsDone = true;
					}
					else
					{
						// Fired at once; the queued message only reports it.
						GameManager.State.Employees.FireInstantly(copWithMaxPrfessionalism.Id);
						MessageList.Instance.AddNewMessage(base.Title, copWithMaxPrfessionalism.FullName, MessageItemTypes.Generic, delegate
						{
							Message = TextDatabase.Localize(base.Id + "_YES1_2");
							BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(copWithMaxPrfessionalism, Message, isReply: true, delegate
							{
								IsDone = true;
							});
						});
					}
				});
			}
			else
			{
				IsDone = true;
			}
			base.OnMapUpdate(callback);
		}
	}

	public override void Refuse()
	{
		base.Refuse();
		IsDone = true;
	}
}
