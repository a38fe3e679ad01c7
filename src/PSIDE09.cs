/*
 * Platinum side quest that asks for three loot entries before officers go. When all three are
 * held, TrySendCops takes them from the player's loot and sets gaveLoot. Otherwise it asks for
 * confirmation and sends without them, which leaves MetSpecialRequirements false and the quest
 * failed. An accident on the road gives the loot back and clears the flag. Success unlocks the
 * morgue before the report is shown.
 */
using System;
using System.Collections.Generic;

public class PSIDE09 : PlatinumSideQuest
{
    private bool canSend = false;
    private bool gaveLoot = false;

    private readonly List<string> needLoot;

    public PSIDE09(SideQuestData data, Action<bool> finishCallback) :
        base(data, finishCallback)
    {
        needLoot = new List<string>
        {
            "LOOT_COCAINE",
            "LOOT_COFFEE",
            "LOOT_PAPRIKA"
        };
    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();

        if (IsSuccessfull)
        {
            GameManager.State.Gangs.MorgueUnlocked = true;
        }

        ShowReportMessage();
    }

    public override void OnOfficerGotIntoAccident(Employee employee)
    {
        base.OnOfficerGotIntoAccident(employee);

        // Clearing gaveLoot means the loot is returned once, and MetSpecialRequirements then
        // reports false.
        if(gaveLoot)
        {
            foreach(var loot in needLoot)
            {
                GameManager.State.Loot.Add(loot);
            }

            gaveLoot = false;
        }
    }

    /// <summary>
    /// Gives true at once when the loot is handed over. On the dialog path it returns canSend as it
    /// stands, which is false on the first call because the answer arrives later and sendCallback
    /// does the sending. After one accepted send, later calls without loot skip the dialog and
    /// return true.
    /// </summary>
    public override bool TrySendCops(Action sendCallback, List<Resource> cops)
    {
        //At start giving loot 
        if(!HaveLoot())
        {
            if(!canSend)
            {
                string title = TextDatabase.Localize("PSideConfirmationTitle");
                string text = string.Format(TextDatabase.Localize("PSideConfirmationText"), (cops[0] as Employee).FullName);
                BaseWindowSingleton<ConfirmationWindow>.Instance.Show(title, text, (accept) =>
                {
                    if(accept)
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

            foreach (var loot in needLoot)
            {
                GameManager.State.Loot.Remove(loot);
            }

            gaveLoot = true;
        }

        return canSend;
    }

    protected override bool MetSpecialRequirements()
    {
        return gaveLoot;
    }

    /// <summary>
    /// Stops at the first missing entry, so all three must be present.
    /// </summary>
    private bool HaveLoot()
    {
        foreach(var l in needLoot)
        {
            if(!GameManager.State.Loot.Contains(l))
            {
                return false;
            }
        }

        return true;
    }
}
