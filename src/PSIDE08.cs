/*
 * Platinum side quest in which, on arrival, a fake gang member is built for this quest's Id, the
 * first allocated officer's warning is shown, and the torture screen opens at the church after a
 * fade. ExecutionDuration stays at int.MaxValue until the torture screen's callback sets it.
 * Success is whatever the torture set on the victim. Once the report's callback runs, the church
 * unlocks whatever the result.
 */
using System;

public class PSIDE08 : PlatinumSideQuest
{
    private GangMember victim;
    private bool tortureIsFinished = false;
    private float executionDuration = 0;

    public PSIDE08(SideQuestData data, Action<bool> finishCallback) : base(data, finishCallback)
    {

    }

    protected override float ExecutionDuration
    {
        get
        {
            if (!tortureIsFinished)
                return int.MaxValue;
            else 
                return executionDuration;
        }
    }

    protected override void OnOfficersArrivedAtLocation()
    {
        // The local is stored in the field at once; the nested lambdas capture the local.
        GangMember victim = new GangMember();
        victim.InitializeFakeMember(Id);
        this.victim = victim;
        victim.DossierBought = true;
        Employee employee = AllocatedResources[0] as Employee;

        string warning = TextDatabase.Localize("PSIDE0008_CopArrivedMessage");

        BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(employee, warning, true, () =>
        {
            ScreenFade.FadeOut(() =>
            {
                BaseWindowSingleton<GangTortureScreen>.Instance.Show(victim, GangTortureLocations.Church, true, () =>
                {
                    // Example: if ExecutionTimer reads 12.5 when the torture callback runs, the
                    // duration becomes 13.5.
                    executionDuration = ExecutionTimer + 1f;
                    tortureIsFinished = true;
                });
            });
        });
    }

    protected override void OnOfficersArrived()
    {
        CalculateTheResult();
        ShowReportMessage(() =>
        {
            GameManager.State.Gangs.ChurchUnlocked = true;
        });
    }

    protected override bool MetSpecialRequirements()
    {
        // victim is set only in OnOfficersArrivedAtLocation, so this needs that method to have run
        // first.
        return victim.TortureSucessful;
    }
}
