/*
 * Offers illegal money. If the first choice is yes, every female employee is fired when the day is
 * concluded. One fired cop's id is kept in FiredCopId so the shift screen can show her message,
 * which ends the event. With no women employed, the event ends at day's close instead, and
 * refusing ends it at once.
 */
using System;
using System.Collections.Generic;

public class InYourFaceMission31 : InYourFaceBase
{
	public string FiredCopId { get; set; }

	public override void OnShiftScreen()
	{
		if (base.Choices.Count == 1 && base.Choices[0])
		{
			ShiftStartScreen.ScheduleActionFirst(delegate(Action callback)
			{
				// Built fresh from FiredCopId rather than taken from the employee list.
				Employee employee = new Employee(FiredCopId);
				Message = TextDatabase.Localize(base.Id + "_YES1");
				BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(employee, Message, isReply: false, delegate
				{
					IsDone = true;
					callback();
				});
			});
		}
	}

	public override void OnMapUpdate(Action<bool> callback = null)
	{
		if (base.Choices.Count == 0)
		{
			base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
			Message = TextDatabase.Localize(base.Id + "_TEXT1");
			ShowConfirmationWindow(1, delegate
			{
				// The amount shown is MoneyYes of the first choice in the event data.
				int moneyYes = base.Data.Choices[0].MoneyYes;
				Message = string.Format(TextDatabase.Localize("MoneyRecievedMessage"), GameUtilities.FormatMoney(moneyYes));
				BaseWindowSingleton<MoneyRecievedWindow>.Instance.Show(base.Title, base.Sender, Message, AssetCategory.Messages, "IllegalMoney", moneyYes, "Illegal Money");
				callback(obj: true);
			});
		}
	}

	public override void OnConcludeTheDay()
	{
		if (base.Choices.Count != 1 || !base.Choices[0])
		{
			return;
		}
		// Every matching employee is fired, not only the one picked for the message.
		List<Employee> list = GameManager.State.Employees.Employees.FindAll((Employee e) => e.Gender == GenderTypes.Female);
		foreach (Employee item in list)
		{
			item.IsFired = true;
		}
		if (list.Count > 0)
		{
			FiredCopId = list.GetRandomItem().Id;
		}
		else
		{
			IsDone = true;
		}
	}

	public override void Accept()
	{
		base.Accept();
	}

	public override void Refuse()
	{
		base.Refuse();
		IsDone = true;
	}
}
