/*
 * Stage 0 pays out the offer's MoneyYes and, once the day's hours run out, marks a random
 * available cop as the target. On the next shift screen another cop warns of the target, and the
 * action calls Accept. Accept ends the event half the time and otherwise calls back the map
 * update. If stage 1 is still open at the day's end, the target is killed.
 */
using System;
using System.Linq;

//======================================================
// Comprar 200 gramas de plutÃ´nio de um coreano escroto que mora numa barraca de Kung-fu. 
// Ele vai cometer uma missÃ£o suicida de exterminar um officer. 
//======================================================
public class InYourFaceMission15 : InYourFaceBase
{
	public string CopToKillId { get; set; }

	public override void OnShiftScreen ()
	{
		if (Choices.Count == 1)
		{
			var cops = GetAvailableCops();
			// The target is removed so he cannot deliver the warning himself. If he was the only
			// available cop, the event ends.
			cops.PopItem(cop => (cop.Id == CopToKillId));
			if (cops.Count == 0)
			{
				IsDone = true;
				return;// missÃ£o nÃ£o da certo se esse Ãºnico policial estiver de fÃ©rias
			}

			var randomCop = cops.GetRandomItem ();
			var policial = GameManager.State.Employees [CopToKillId];
			Message = string.Format (
				TextDatabase.Localize (Id + "_YES1"),
				policial.FullName);
            
			Action<Action> result = delegate (Action callback)
			{
				Accept ();
				callback();
			};

			ShiftStartScreen.AddMessageOnShiftScreen (randomCop, Message, result);
		}
	}

	Action<bool> callback;

	public override void OnMapUpdate (Action<bool> callback = null)
	{
		this.callback = callback;
		if (Choices.Count == 0)
		{
			Sender = TextDatabase.Localize(Id + "_MESSENGER");
			Message = TextDatabase.Localize(Id + "_TEXT1");
			ShowConfirmationWindow (1, () => 
				{
					int value = Data.Choices[0].MoneyYes;
					Message = string.Format(TextDatabase.Localize ("MoneyRecievedMessage"), GameUtilities.FormatMoney (value));
					MoneyRecievedWindow.Instance.Show(Title, Sender, Message, AssetCategory.Messages, "IllegalMoney", value, "Illegal Money");
				}, true);
			// Runs at DayLengthInHours, after the offer. If no cop is available then, the event
			// ends and no target is set.
			DayManager.ScheduleAction(GameManager.State.DayLengthInHours, () => 
				{
					var cop = GetAvailableCops().GetRandomItem();
					if(cop == null)
					{
						IsDone = true;
						return;
					}
					
					CopToKillId = cop.Id;
				});
		}
	}

	public override void OnConcludeTheDay ()
	{
		if ((Choices.Count == 1) && !IsDone)
		{
			var cop = GameManager.State.Employees [CopToKillId];
			cop.Kill ();
		}
	}

	public override void Accept()
	{
		base.Accept();
		switch (Choices.Count)
		{
			case 1:
				// A value below 0.5, about half the time, ends the event and so spares the target
				// from OnConcludeTheDay.
				var random = UnityEngine.Random.value < 0.5f;
				if (random)
					IsDone = true;// missÃ£o acerta
				else{
					if (callback != null) 
						callback(true);
				}
				break;

			case 2:
				IsDone = true;// missÃ£o acabou
				break;
		}
	}

	public override void Refuse()
	{
		base.Refuse();
		switch (Choices.Count)
		{
			case 1:
				IsDone = true;
				break;
		}
	}

}
