/*
 * Platinum side quest that needs one gold loot entry. When the player has it, TrySendCops removes
 * it and sets gaveLoot. Otherwise it asks whether to send anyway, and MetSpecialRequirements,
 * which is just gaveLoot, then fails the quest. An accident puts the gold back. Success, applied
 * in the report callback, enables killing patients and unlocks the doctor.
 */
using System;
using System.Collections.Generic;

public class PSIDE13 : PlatinumSideQuest
{
    private bool canSend = false;
    private bool gaveLoot = false;
    private string needLoot = "LOOT_GOLD";


    public PSIDE13(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        ShowReportMessage(() =>
        {
            if(IsSuccessfull)
            {
                GameManager.State.Jack.KillingPatientsAvailable = true;
                GameManager.State.Gangs.DoctorIsUnlocked = true;
            }
            
        });
    }

    protected override bool MetSpecialRequirements()
    {
        return gaveLoot;
    }

    public override void OnOfficerGotIntoAccident(Employee employee)
    {
        base.OnOfficerGotIntoAccident(employee);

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
            // Once a send without gold has been confirmed, later calls skip the dialog and return
            // true.
            if (!canSend)
            {
                string title = TextDatabase.Localize("PSideConfirmationTitle");
                string text = string.Format(TextDatabase.Localize("PSideConfirmationText"), (cops[0] as Employee).FullName);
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

            // Only one gold entry is taken, and the accident handler adds back exactly one.
            GameManager.State.Loot.Remove(needLoot);

            gaveLoot = true;
        }

        return canSend;
    }

    private bool HaveLoot()
    {
        return GameManager.State.Loot.Contains(needLoot);
    }
}
