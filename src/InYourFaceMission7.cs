/*
 * Offers help with injured cops. On the shift screen after a yes, it heals every injured employee,
 * puts them straight onto the current shift and has one of them send a message before the event
 * ends. Refusing ends it at once.
 */
using System;
using System.Collections.Generic;

public class InYourFaceMission7 : InYourFaceBase
{
	/// <summary>
	/// Ids of the cops healed on the last shift screen; the message sender is drawn from them.
	/// </summary>
	private List<string> injuredCops;

	public override void OnShiftScreen()
	{
		if (base.Choices.Count != 1)
		{
			return;
		}
		// Rebuilt on each call, so only cops healed on this shift can be picked.
		injuredCops = new List<string>();
		foreach (Employee employee in GameManager.State.Employees.Employees)
		{
			if (employee.Injured)
			{
				employee.HealFromInjury();
				injuredCops.Add(employee.Id);
				GameManager.State.Employees.AddToCurrentShiftInstantly(employee);
			}
		}
		Employee employee2 = GameManager.State.Employees[injuredCops.GetRandomItem()];
		if (employee2 != null)
		{
			Message = TextDatabase.Localize(base.Id + "_YES1");
			ShiftStartScreen.AddMessageOnShiftScreen(employee2, Message);
		}
		IsDone = true;
	}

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
		}
		else
		{
			base.OnMapUpdate(callback);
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
