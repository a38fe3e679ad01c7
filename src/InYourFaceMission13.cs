/*
 * Uses a dead male employee as the hook for a multi-stage event. Stage 0 records his id and sends
 * the offer under his surname. After that, each shift screen at stage 1 or 2 adds a message from a
 * living cop naming him, and the message action calls Accept. At stage 2 the messenger is the most
 * professional available cop, who is fired when the action runs. Accept ends the event when the
 * count it reads is 1 or 3.
 */
using System;
using UnityEngine;
using System.Linq;

//======================================================  
// "Estamos contratando dublÃªs de policiais para fazerem filmes em Hollywood."
//======================================================
public class InYourFaceMission13 : InYourFaceBase
{
    /// <summary>
    /// Overwritten on every map update and used by Refuse at count 1.
    /// </summary>
    Action<bool> callback;
    public string DeadCopId { get; set; }
    public override void OnShiftScreen()
    {
        if (Choices.Count == 1)
        {
            var avaiableCops = GetAvailableCops();
            if (avaiableCops.Count == 0)
                return;
            var randomCop = avaiableCops.GetRandomItem ();
            // Looked up by the id stored at stage 0, so the name stays that of the same dead
            // employee.
            var deadCop = GameManager.State.Employees.DeadEmployees.Find (cop => cop.Id == DeadCopId);
            var name = deadCop.FirstName;
            Message = string.Format(TextDatabase.Localize(Id + "_NO1"), name, name);

			Action<Action> result = delegate(Action callback)
            {
                Accept();
                callback();
            };

            ShiftStartScreen.AddMessageOnShiftScreen (randomCop, Message, result);
        }

        else if (Choices.Count == 2)
        {
            var availableCops = GetAvailableCops ();
            if (availableCops.Count == 0)
                return;
            var selectedCop = availableCops [0];
            // The strict comparison keeps the first cop on ties, so professionalism values 4, 6, 6
            // choose the second cop.
            for (int i = 0; i < availableCops.Count; i++) {
                if (availableCops [i].Stats.Professionalism > selectedCop.Stats.Professionalism)
                    selectedCop = availableCops [i];
            }
            var deadCop = GameManager.State.Employees.DeadEmployees.Find (cop => cop.Id == DeadCopId);
            var lastname = deadCop.Surname;
            Message = string.Format(TextDatabase.Localize(Id + "_TEXT2"), lastname);

			Action<Action> result = delegate(Action callback)
            {
                GameManager.State.Employees.FireInstantly(selectedCop.Id);
                Accept();
                callback();
            };

            ShiftStartScreen.AddMessageOnShiftScreen (selectedCop, Message, result);
        }
    }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        this.callback = callback;

        if (Choices.Count == 0)
        {
            // Picks the first dead male employee in list order.
            var cop = GameManager.State.Employees.DeadEmployees.Find(e => e.IsDead && (e.Gender == GenderTypes.Male));
            DeadCopId = cop.Id;
            Sender = string.Format(TextDatabase.Localize(Id + "_MESSENGER"), cop.Surname);
            Message = string.Format(TextDatabase.Localize(Id + "_TEXT1"), cop.FullName, cop.FirstName);
            ShowConfirmationWindow(1);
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
                break;
            case 3:
                IsDone = true;
                break;
        }
    }

    /// <summary>
    /// Only a refusal at count 1 invokes the callback saved by the latest map update.
    /// </summary>
    public override void Refuse()
    {
        base.Refuse();

        switch (Choices.Count)
        {
            case 1:
                if (callback != null)
                    callback(true);
                break;
        }
    }
}
