/*
 * Needs one portable TV loot entry. When it is held, TrySendCops takes it and marks gaveLoot.
 * Otherwise, after confirmation, it sends officers without it, and MetSpecialRequirements then
 * fails the quest. An accident on the road returns the TV. On success, the report callback unlocks
 * friend FRIEND0005 and shows the friends window unless the shift has ended.
 */
using System;
using System.Collections.Generic;

public class PSIDE14 : PlatinumSideQuest
{
    private bool canSend = false;
    private bool gaveLoot = false;
    private readonly string needLoot = "LOOT_PORTABLETV";   

    public PSIDE14(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        ShowReportMessage(() =>
        {
            if(IsSuccessfull)
            {
                string friendId = "FRIEND0005";
                GameManager.State.Friends[friendId].Unlocked = true;

                if(!GameManager.State.ShiftFinished)
                {
                    BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
                }
            }
        });
    }

    public override void OnOfficerGotIntoAccident(Employee employee)
    {
        base.OnOfficerGotIntoAccident(employee);

        // Clearing the flag returns the TV once, and MetSpecialRequirements then returns false.
        if (gaveLoot)
        {
            GameManager.State.Loot.Add(needLoot);
            gaveLoot = false;
        }
    }

    public override bool TrySendCops(Action sendCallback, List<Resource> cops)
    {
        //At start giving loot 
        if (!HaveLoot())
        {
            if (!canSend)
            {
                string title = TextDatabase.Localize("PSideConfirmationTitle");
                string text = string.Format(TextDatabase.Localize("PSideConfirmationText"), (cops[0] as Employee).FullName);
                // The dialog answers later, so the first call returns false; sendCallback is what
                // sends the officers once the player accepts.
                BaseWindowSingleton<ConfirmationWindow>.Instance.Show(title, text, (accept) =>
                {
                    if (accept)
                    {
                        canSend = true;
                        sendCallback();
                    }
                });
            }
        }
        else
        {
            canSend = true;

            GameManager.State.Loot.Remove(needLoot);
            gaveLoot = true;
        }

        return canSend;
    }

    protected override bool MetSpecialRequirements()
    {
        return gaveLoot;
    }

    private bool HaveLoot()
    {
        return GameManager.State.Loot.Contains(needLoot);
    }
}
