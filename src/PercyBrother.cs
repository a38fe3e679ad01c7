/*
 * Runs the story of the cop with id COP0065. On the configured return day, that cop joins the
 * roster with an order to work unless the id is already known. It must run before attendance in
 * EmployeeCollection.InitializeNewDay, so IsOrderedToWork reflects today's order. The first time
 * he is ordered to work, a leave request is queued. Accepting makes him happy forever, sends him
 * home and sets ShouldBringNewspapers; refusing makes him disloyal forever. On a later day when he
 * is ordered to work with that flag set, he shows a return message and then the newspaper screen.
 */
using System;

[Serializable]
public class PercyBrother
{
    public const string Id = "COP0065";

    public PercyBrother()
    {
    }

    public bool RequestedLeave
    {
        get;
        set;
    }

    public bool ShouldBringNewspapers
    {
        get;
        set;
    }

    public void InitializeNewDay()
    {
        int day = GameManager.State.Day;
        Employee percyBrother;
        if (day == GameParametersDatabase.Instance.PercyBrtotherBackFromVocationDay)
        {
            // The Employee is built before the check, but it joins the roster only when the
            // indexer knows no cop with this id (dead or fired included).
            percyBrother = new Employee(PercyBrother.Id);
            if (GameManager.State.Employees.Contains(PercyBrother.Id))
            {
                return;
            }
            GameManager.State.Employees.Employees.Add(percyBrother);
            percyBrother.IsOrderedToWork = true;
        }
        percyBrother = GameManager.State.Employees[PercyBrother.Id];
        if (percyBrother != null)
        {
            if (percyBrother.IsOrderedToWork && !RequestedLeave)
            {
                percyBrother.HasUniqueMorningMessage = true;
                ShiftStartScreen.ScheduleActionFirst((Action callback) =>
                {
                    BaseWindowSingleton<PercyBrotherConfirmationWindow>.Instance.Show(percyBrother, (bool accepted) =>
                {
                    if (accepted)
                    {
                        percyBrother.Stats.MakeHappyForever();
                        GameManager.State.Employees.SendHome(percyBrother);
                        ShouldBringNewspapers = true;
                    }
                    else
                    {
                        percyBrother.Stats.MakeDisloyalForever();
                    }
                    callback();
                });
                });
                // Set when the question is queued, not when it is answered, so the request is
                // never queued twice. ShouldBringNewspapers only becomes true inside the answer
                // callback, so the newspapers come on a later day at the earliest.
                RequestedLeave = true;
            }
            if (percyBrother.IsOrderedToWork && ShouldBringNewspapers)
            {
                percyBrother.HasUniqueMorningMessage = true;
                ShouldBringNewspapers = false;
                ShiftStartScreen.ScheduleActionFirst((Action callback) =>
                {
                    string text = TextDatabase.Localize("PercyBrotheReturnMessage");
                    BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(percyBrother, text, false, () =>
                    {
                        BaseWindowSingleton<NewspaperScreen>.Instance.Show(() =>
                        {
                            callback();
                        });
                    });
                });
            }
        }
    }
}
