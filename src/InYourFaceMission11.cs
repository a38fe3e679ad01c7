/*
 * Lets a stressed male cop on shift quit. Each shift screen, whatever the stage, picks one at
 * random and adds a message whose action fires him at once and ends the event. Accepting at stage
 * 0 restores every employee's energy to the maximum at the close of that day, unless the event has
 * already ended.
 */
using UnityEngine;
using System;

// ========================================================
//	TÃ¡ fodido estressado? Pede pra Jack desmissionar loko!
// ========================================================
public class InYourFaceMission11 : InYourFaceBase
{
	public override void OnShiftScreen ()
	{
		GetCops();
		var cop = CurrentShiftCops.FindAll(c => c.Gender == GenderTypes.Male).GetRandomItem();
		if (cop == null)
		{
			IsDone = true;
			return;
		}
		Message = TextDatabase.Localize(Id + "_YES1");

		// Calls the continuation supplied by the shift screen only after the cop is fired and the
		// event is marked done.
		Action<Action> result = delegate (Action callback)
		{
			GameManager.State.Employees.FireInstantly(cop.Id);
			IsDone = true;
			callback();
		};

		ShiftStartScreen.AddMessageOnShiftScreen(cop, Message, result);
	}

	public override void OnMapUpdate (Action<bool> callback = null)
	{
		if (Choices.Count == 0)
		{
			Sender = TextDatabase.Localize(Id + "_MESSENGER");
			Message = TextDatabase.Localize(Id + "_TEXT1");
			ShowConfirmationWindow (1, () => callback(true));
		}
	}

	public override void OnConcludeTheDay ()
	{
		if ((Choices.Count == 1) && Choices [0] && !IsDone) {
			foreach (Employee cop in GameManager.State.Employees.Employees) {
				cop.Stats.Energy = GameParametersDatabase.Instance.EmployeeMaxEnergy;
			}
		}
		base.OnConcludeTheDay ();
	}

	public override void Refuse ()
	{
		base.Refuse();
		IsDone = true;
	}
}
