/*
 * Offers a negotiation-training event. After acceptance at stage 0, the next shift screen picks a
 * messenger, preferring cops with Negotiation below 3. Only those weak cops can succeed, 80% of
 * the time. The message action then either awards one Negotiation point or lowers the cop's
 * happiness by 1, and calls Accept, which ends the event at count 2.
 */
using System;
using UnityEngine;
using System.Linq;

//======================================================
//  AGENTE INFILTRADO - Um policial deseja ser seu amigo e te ajudar nas negociaÃ§Ã£o
//======================================================
public class InYourFaceMission14 : InYourFaceBase
{
    public override void OnShiftScreen ()
    {
        if (Choices.Count == 1)
        {
            var avaiableCops = GetAvailableCops();

            if (avaiableCops.Count == 0) {
                IsDone = true;//Si a missao nÃ£o tiver um policial ela Ã© completada
                return;
            }

            var weakCops = avaiableCops.FindAll ((c) => {
                return c.Stats [Characteristics.Negotiation] < 3;
            });
            // Stays false when no weak cop exists, so a messenger with Negotiation 3 or more
            // always gets the bad result.
            var goodResult = false;

            Employee sender;
            if (weakCops.Count > 0) {
                sender = weakCops.GetRandomItem ();
                goodResult = UnityEngine.Random.value < 0.8f;
            } else {
                sender = avaiableCops.GetRandomItem ();
            }
                
            // The text is chosen now, before the shift screen shows it, so it matches the outcome
            // the action applies later.
            string msg;
            if (goodResult)
                msg = TextDatabase.Localize (Id + "_YES1_1");
            else
                msg = TextDatabase.Localize (Id + "_YES1_2");

			// In the good branch AwardPoints receives the continuation; in the bad branch the
			// continuation is called directly. Accept runs after either.
			Action<Action> result = delegate(Action callback) {
                
                if(goodResult)
                    CopLevelUpWindow.Instance.AwardPoints (sender, Characteristics.Negotiation, 1, callback);
                else{                     
                    sender.Stats.ChangeHappiness (-1);
                    callback();
                }
                Accept();
            };

            ShiftStartScreen.AddMessageOnShiftScreen (sender, msg, result);
        }
    }

    public override void OnMapUpdate(Action<bool> callback = null)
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
