/*
 * Runs a chain of killings among the cops over several days, with HereticId holding the current
 * target. Each confirmation kills its target and lowers every available cop's happiness by 5.
 * Stage 0 picks a target and a messenger, then records the day and calls back at once. The next
 * day, stage 1 offers a different target. A refusal at stage 2 decides BadResult; on the next
 * update a bad result kills the heretic and another cop, otherwise the event ends.
 */
using System;
using System.Linq;

//======================================================
//  CIDADE COM PROBLEMAS
//======================================================
public class InYourFaceMission17 : InYourFaceBase
{
    public string HereticId { get; set; }
    public bool BadResult { get; set; }
    public override void OnMapUpdate(Action<bool> callback = null)
    {
        // Nothing runs once the event is done.
        if (IsDone)
            return;
        
        if (Choices.Count == 0)
        {            
            var activeCops = GetAvailableCops ();
            // At least two cops are needed, one as target and one as messenger. Both are popped
            // from the list, so they differ.
            if (activeCops.Count < 2)
                return;
            
            var copToKill = activeCops.PopRandomItem ();
            HereticId = copToKill.Id;
            var randomMessenger = activeCops.PopRandomItem ();

            Sender = TextDatabase.Localize (Id + "_MESSENGER");
            Message = string.Format (TextDatabase.Localize (Id + "_TEXT1"), copToKill.FullName);
			
            ShowConfirmationWindow (1, () => {

                copToKill.Kill();
                GetAllAvailableCops().ForEach(cop => cop.Stats.ChangeHappiness(-5));

                var message = string.Format (TextDatabase.Localize (Id + "_YES1"), copToKill.FullName);                
                EmployeeMessageWindow.Instance.Show(randomMessenger, message);
            }, true);

            // Recorded right after the window is shown, so stage 1 fires on day DayAccepted + 1:
            // shown on day 4, next offer on day 5.
            DayAccepted = GameManager.State.Day;
            if(callback != null)
                callback(true);
            // AvanÃ§a para "Deixa rolar essa ideia de novo"                
        }

        if (Choices.Count == 1 && GameManager.State.Day == DayAccepted+1)
        {                        
            var activeCops = GetAvailableCops ();
            if (activeCops.Count < 2)
                return;

            // Excludes the previous target, so the second offer names a different cop.
            var copToKill = activeCops.FindAll(cop => cop.Id != HereticId).GetRandomItem();
			
            HereticId = copToKill.Id;
            activeCops.PopItem(cop => cop.Id == HereticId);


            var randomMessenger = activeCops.PopRandomItem ();


            Sender = TextDatabase.Localize (Id + "_MESSENGER");
            Message = string.Format (TextDatabase.Localize (Id + "_TEXT2"), copToKill.FullName);

            ShowConfirmationWindow (1, () => {
                copToKill.Kill();
                GetAllAvailableCops().ForEach(cop => cop.Stats.ChangeHappiness(-5));

                var message = string.Format (TextDatabase.Localize (Id + "_YES2"), copToKill.FullName);
                EmployeeMessageWindow.Instance.Show(randomMessenger, message);
            }, true);
            // AvanÃ§a para "Deixa rolar essa ideia de novo"                
        }

        if (Choices.Count == 2)
        {                  
            var activeCops = GetAvailableCops ();
            // The heretic must still be available and two other cops must remain, one to die and
            // one to bring the news. Otherwise this update does nothing.
            var copToRemove = activeCops.PopItem(cop => cop.Id == HereticId);

            if (activeCops.Count < 2 || copToRemove == null)
                return;
            
            if (BadResult)
            {                
			
                var copToKill = activeCops.PopRandomItem ();
                copToKill.Kill();
                copToRemove.Kill();

                var randomMessenger = activeCops.PopRandomItem ();
                Sender = randomMessenger.FullName;

                Message = string.Format(TextDatabase.Localize(Id + "_NO2"), copToRemove.FullName, copToKill.FullName);
                ShowWindow(Sender, Message, 2, () => 
                {
                    Accept();
                }, null, true);
                // Dois policiais morrem !
            }
            else
            {
                IsDone = true;
            }                
        }
    }

    public override void Accept()
    {
        base.Accept();

        switch (Choices.Count)
        {
            case 1:
                IsDone = true;
                break;

            case 2:
                IsDone = true;
                break;

            case 3:
                IsDone = true;
                break;                
        }
    }

    public override void Refuse()
    {
        base.Refuse();

        if(Choices.Count == 2)
            BadResult = UnityEngine.Random.value < 0.9f;
    }

}
