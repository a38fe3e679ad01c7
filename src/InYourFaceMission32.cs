/*
 * Asks for a yes or no, then two game hours after the window closes a random available cop is
 * recorded as refusing. On each new day afterwards, a yes doubles only that cop's fatigue
 * multiplier, while a no doubles it for the whole current shift. Refuse records the day so that
 * the event ends three days later.
 */
using System;

public class InYourFaceMission32 : InYourFaceBase
{
	/// <summary>
	/// Kept so that Accept and Refuse can report back to the map update that opened the window.
	/// </summary>
	private Action<bool> callback;

	public string RefusedCopId { get; set; }

	public override void OnMapUpdate(Action<bool> callback = null)
	{
		this.callback = callback;
		if (base.Choices.Count == 0)
		{
			base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
			Message = TextDatabase.Localize(base.Id + "_TEXT1");
			ShowConfirmationWindow(1, delegate
			{
				DayManager.ScheduleAction(GameManager.State.HoursPassed + 1.5f, delegate
				{
					ShowResultMessage();
				});
			});
		}
	}

	private void ShowResultMessage()
	{
		// Runs half an hour on, so the first try lands 2 hours after the choice (1.5 + 0.5). With
		// no free cop it retries every half hour until the shift ends.
		DayManager.ScheduleAction(GameManager.State.HoursPassed + 0.5f, delegate
		{
			Employee randomItem = GetAvailableCops().GetRandomItem();
			if (randomItem != null)
			{
				RefusedCopId = randomItem.Id;
				Message = TextDatabase.Localize(base.Id + "_YES1");
				BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(randomItem, Message, isReply: true);
			}
			else if (!GameManager.State.ShiftFinished)
			{
				ShowResultMessage();
			}
		});
	}

	public override void InitializeNewDay()
	{
		if (base.Choices.Count != 1 || IsDone)
		{
			return;
		}
		// A false first choice means the offer was refused.
		if (!base.Choices[0])
		{
			foreach (Employee item in GameManager.State.Employees.CurrentShift)
			{
				item.FatigueMultiplier = 2;
			}
		}
		else if (!string.IsNullOrEmpty(RefusedCopId) && GameManager.State.Employees[RefusedCopId] != null)
		{
			GameManager.State.Employees[RefusedCopId].FatigueMultiplier = 2;
		}
	}

	public override void OnConcludeTheDay()
	{
		// Refused on day 5, the event ends when day 8 is concluded.
		if (GameManager.State.Day == DayAccepted + 3)
		{
			IsDone = true;
		}
	}

	public override void Accept()
	{
		base.Accept();
		if (base.Choices.Count == 1 && callback != null)
		{
			callback(obj: true);
		}
	}

	public override void Refuse()
	{
		base.Refuse();
		if (base.Choices.Count == 1)
		{
			if (callback != null)
			{
				callback(obj: true);
			}
			DayAccepted = GameManager.State.Day;
		}
	}
}
