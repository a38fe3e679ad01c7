/*
 * Offers a one-off errand carried out by a random available cop. Accepting sets a shared flag and,
 * through Accept, starts a timed check that waits until the cop is available and then rolls a 50%
 * outcome. The outcome arrives as a message: a good result grants loot after the message closes,
 * while a bad one calls Stay on the cop. The event ends at the close of the day or on refusal.
 */
using UnityEngine;
using System;

//======================================================
//  Conseguir o pÃ© de galinha que a Wanted estÃ¡ de olho
//======================================================
public class InYourFaceMission10 : InYourFaceBase
{
    /// <summary>
    /// Kept as a field because the delayed actions in ExecuteResult need the same cop chosen in
    /// OnMapUpdate.
    /// </summary>
    Employee SenderCop;

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (Choices.Count == 0)
        {
            var cops = GetAvailableCops();
            if(cops.Count == 0){
                callback(false);
                return;
            }

            SenderCop = cops.GetRandomItem();
            Sender = SenderCop.FullName;
            Message = TextDatabase.Localize(Id + "_TEXT1");
            ShowConfirmationWindow(1, () => 
            {
                GameManager.State.InYourFaceMissions.IYF10Accepted = true;
                callback(true);
            });
        }
    }    

    public override void Accept()
    {
        base.Accept();

        ExecuteResult();
    }

    void ExecuteResult()
    {
        // Scheduled one hour after the current hour. If the cop is unavailable then, the action
        // reschedules itself another hour on, repeating until the cop is free.
        DayManager.ScheduleAction (GameManager.State.HoursPassed + 1, 
            () => {
                if(!SenderCop.IsAvailable){
                    ExecuteResult();
                    return;
                }

                // Random.value lies in [0, 1], so this is true about half the time.
                bool goodResult = UnityEngine.Random.value < 0.5f;

                if(!goodResult)
                    SenderCop.Stay();

                MessageList.Instance.AddNewMessage(Title, SenderCop.FullName, MessageItemTypes.Generic, () => {

                    if(goodResult)
                        Message = TextDatabase.Localize(Id + "_YES1_1");
                    else
                        Message = TextDatabase.Localize(Id + "_YES1_2");

                    EmployeeMessageWindow.Instance.Show(SenderCop, Message, true, () => {

                        IsDone = true;                            
                        // Loot is granted after the employee message closes, on a good result
                        // only.
                        if(goodResult)
                            ReceiveLoot();
                    });
                });
            });    
    }

    void ReceiveLoot()
    {
        // Recebe o loot
        var loot = "LOOT_BOOTS";
        // The loot id is stored in the game's loot list before its window is shown.
        GameManager.State.Loot.Add(loot);
        // The lambda passed here opens a generic window with the localized storage title and
        // message.
        GenericMessageWindow.Instance.ShowReceivedLoot(loot, null, Sender, null, () => 
        {                           
            var title = TextDatabase.Localize("DoNotHaveStorageTitle");
            var message = TextDatabase.Localize("DoNotHaveStorageMessage");
            GenericMessageWindow.Instance.Show(
                title, 
                string.Empty, 
                message,
                AssetCategory.Messages,
                "DoNotHaveStorage",
                string.Empty,
                MessageItemTypes.Generic);
        });
    }

    public override void OnConcludeTheDay ()
    {
        IsDone = true;//Se for no dia concluido Ã© pro tÃ©rmino da missÃ£o
    }

    public override void Refuse()
    {
        base.Refuse();
        IsDone = true;//Recusou acabou a missÃ£o
    }

}
