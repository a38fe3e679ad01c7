/*
 * Runs in two stages. A first message is accepted as soon as it is shown, and a second acceptance
 * follows once investigation INV0001 has a convicted suspect; that stage also switches the title.
 * After that, a shift screen with at least three free cops has three random ones speak, and the
 * last message lifts the happiness of every living, unfired employee.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class InYourFaceMission33 : InYourFaceBase
{
	public override string Title
	{
		get
		{
			if (base.Choices.Count == 1)
			{
				return TextDatabase.Localize(base.Id + "_SecondTitle");
			}
			return base.Title;
		}
	}

	public override void OnShiftScreen()
	{
		// Men are picked first; women are added only when fewer than three men are free.
		List<Employee> list = GetAvailableCops().FindAll((Employee c) => c.Gender == GenderTypes.Male);
		if (list.Count < 3)
		{
			List<Employee> collection = GetAvailableCops().FindAll((Employee c) => c.Gender == GenderTypes.Female);
			list.AddRange(collection);
		}
		if (IsDone || base.Choices.Count != 2 || list.Count < 3)
		{
			return;
		}
		IsDone = true;
		for (int i = 0; i < 3; i++)
		{
			// Popping removes the cop, so the three speakers differ and their messages use keys
			// _YES2 to _YES4.
			Employee employee = list.PopRandomItem();
			if (!(employee == null))
			{
				string copMessage = TextDatabase.Localize(base.Id + "_YES" + (i + 2));
				// The list held at least three cops, so the third message is always the last one.
				bool lastMessage = i == 2 || list.Count == 0;
				ShiftStartScreen.AddMessageOnShiftScreen(employee, copMessage, delegate(Action callback)
				{
					if (lastMessage)
					{
						ApplyResult();
					}
					callback();
				});
			}
		}
	}

	private void ApplyResult()
	{
		// A cop at 4 with threshold 6 goes to 6, one at 7 with threshold 6 goes to 10, and one at
		// 10 or more is left alone.
		List<Employee> list = GameManager.State.Employees.Employees.FindAll((Employee e) => !e.IsDead && !e.IsFired);
		foreach (Employee item in list)
		{
			if (item.Stats.Happiness < item.Stats.HappinessThreshold)
			{
				item.Stats.ChangeHappiness(item.Stats.HappinessThreshold - item.Stats.Happiness);
			}
			else if (item.Stats.Happiness < 10)
			{
				item.Stats.ChangeHappiness(10 - item.Stats.Happiness);
			}
		}
	}

	public override void OnMapUpdate(Action<bool> callback = null)
	{
		if (base.Choices.Count == 0)
		{
			base.Sender = TextDatabase.Localize(base.Id + "_MESSENGER");
			Message = TextDatabase.Localize(base.Id + "_TEXT1");
			ShowWindow(base.Sender, Message, 1, delegate
			{
				callback(obj: true);
			}, null, true);
			// Accepted right after the window is opened, not when it closes.
			Accept();
		}
	}

	public override void OnSpecialCondition()
	{
		Investigation investigation = GameManager.State.Investigations["INV0001"];
		if (base.Choices.Count == 1 && investigation != null && investigation.SuspectIsConvicted)
		{
			Message = TextDatabase.Localize(base.Id + "_YES1");
			ShowWindow(base.Sender, Message, 2, null, null, true);
			Accept();
		}
	}
}
