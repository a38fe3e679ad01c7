/*
 * Offers an election-season event at stage 0. After acceptance, the next shift screen looks for an
 * available old female cop. If one exists, she is fired at once and delivers one message;
 * otherwise a random available cop delivers another. The message action raises every living,
 * unfired employee's happiness by 2 and calls Accept, which ends the event at count 2.
 */
using System;
using System.Linq;

//======================================================
// Em ano de eleiÃ§Ã£o no nordeste, candidatos mortos sÃ£o favoritos por eleitores!
//1.	Pode mandar matar uma velha, preta, prostituta, etc...
//2.	Ou pode assassinar um mendigo, para usar do seu velÃ³rio e caixÃ£o para uma campanha eleitoral
//======================================================
public class InYourFaceMission18 : InYourFaceBase
{
	public override void OnShiftScreen ()
	{
		if (Choices.Count == 1)
		{
			var avaiableCops = GetAvailableCops();
			if (avaiableCops.Count == 0)
				return;
			var velha = avaiableCops.PopItem ((c) => c.Gender == GenderTypes.Female && c.Age == AgeGroups.Old);

			Employee randomcop;
			// When no cop matched, the sender comes from a fresh GetAvailableCops list.
			if (velha == null) {
				randomcop = GetAvailableCops().GetRandomItem ();
				Message = TextDatabase.Localize (Id + "_YES1_1");
			} else {
				randomcop = velha;
				// She is fired before the message is added, yet she still appears as its sender.
				GameManager.State.Employees.FireInstantly (velha.Id);
				Message = TextDatabase.Localize (Id + "_YES1_2");
			}
            
			Action<Action> result = delegate (Action callback)
			{
				var cops = GameManager.State.Employees.Employees.FindAll(e =>
					(!e.IsDead && !e.IsFired)
				);

				cops.ForEach(cop => cop.Stats.ChangeHappiness(2));
				Accept ();
				callback();
			};

			ShiftStartScreen.AddMessageOnShiftScreen (randomcop, Message, result);
		}
	}

	public override void OnMapUpdate (Action<bool> callback = null)
	{
		if (Choices.Count == 0)
		{
			Sender = TextDatabase.Localize(Id + "_MESSENGER");
			Message = TextDatabase.Localize(Id + "_TEXT1");

			ShowConfirmationWindow(1, () => callback(true));
		}
	}
    
    public override void Accept()
    {
        base.Accept();
        switch (Choices.Count)
        {
		    case 1:
			    break;
		    case 2:
			    IsDone = true;
			    break;
			    
            default:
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
