/*
 * Offers a lead on the SPINACHBERSERKS gang starting the day after the first map update. Accepting
 * marks investigation member INV0012 for investigation and adds it to the day's gang
 * investigations. Refusing closes the gang. DayStarted uses 0 to mean "not yet recorded", so a
 * first update on day 9 makes the offer from day 10 on.
 */
using System;

/// <summary>
/// Sin city gangs - 3 PM start
/// </summary>
public class InYourFaceMission27 : InYourFaceBase
{
    public int DayStarted { get; set; }

    public override void OnMapUpdate(Action<bool> callback = null)
    {
        if (DayStarted == 0)
        {
            DayStarted = GameManager.State.Day;
        }
        if (GameManager.State.Day >= DayStarted + 1)
        {
            Sender = TextDatabase.Localize($"{Id}_MESSENGER");
            Message = TextDatabase.Localize($"{Id}_TEXT1");
            ShowConfirmationWindow(1, () =>
            {
            });
        }
        base.OnMapUpdate(callback);
    }

    public override void Accept()
    {
        var gang = GameManager.State.Gangs["SPINACHBERSERKS"];
        var investigation = gang.GetInvestigationMember("INV0012");
        investigation.ShouldBeInvestigated = true;
        DayManager.Instance.AddGangInvestigation("INV0012");
        IsDone = true;
        base.Accept();
    }

    public override void Refuse()
    {
        GameManager.State.Gangs["SPINACHBERSERKS"].Close();
        IsDone = true;
        base.Refuse();
    }
}
