/*
 * Names a random available male cop as BadCopId when the offer is made at stage 0. At stage 1,
 * another available cop mentions him in a shift-screen message, but only once he appears among the
 * dead employees. The message action calls Accept, which ends the event at count 2. Refusing at
 * count 1 also ends it.
 */
using System;
using System.Linq;

//======================================================
//  COMPANHEIRO PERDIDO
//======================================================
public class InYourFaceMission16 : InYourFaceBase
{
    public string BadCopId{ get; set; } 
    public override void OnShiftScreen()
    {
        if (Choices.Count == 1)
        {
            var copiaRuim = GameManager.State.Employees.DeadEmployees.Find (cop => cop.Id == BadCopId);
            // The message waits until the named cop has died; while he lives, each shift screen
            // adds nothing.
            if (Choices.Count == 1 && copiaRuim != null) {
                var avaiableCops = GetAvailableCops ();
                if (avaiableCops.Count == 0)
                    return;
                var randomCop = avaiableCops.GetRandomItem ();
                var name = copiaRuim.FirstName;
                Message = string.Format (TextDatabase.Localize (Id + "_YES1"), name);

				Action<Action> result = delegate(Action callback) {
                    Accept ();
                    callback ();
                };
                ShiftStartScreen.AddMessageOnShiftScreen (randomCop, Message, result);
            }
        }
    }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count == 0)
        {
            var policial = GetAvailableCops().FindAll( cop => cop.Gender == GenderTypes.Male ).GetRandomItem();
            // With no available male cop, the offer is skipped and callback is not invoked.
            if(policial == null){
			    return;
            }
            BadCopId = policial.Id;
            Sender = TextDatabase.Localize(Id + "_MESSENGER");
            Message = string.Format(TextDatabase.Localize(Id + "_TEXT1"), policial.FullName);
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
