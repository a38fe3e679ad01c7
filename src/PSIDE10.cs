/*
 * On success, once the report's callback runs, friend FRIEND0001 is unlocked and the friends
 * window opens on it unless the shift has already finished.
 */
using System;

public class PSIDE10 : PlatinumSideQuest
{
    public PSIDE10(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        ShowReportMessage(() =>
        {
            if(IsSuccessfull)
            {
                string friendId = "FRIEND0001";
                GameManager.State.Friends[friendId].Unlocked = true;

                if(!GameManager.State.ShiftFinished)
                {
                    BaseWindowSingleton<FriendsWindow>.Instance.Show(friendId);
                }
            }
        });
    }
}
