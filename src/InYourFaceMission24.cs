/*
 * Offers a lead on the WOODSMEN gang starting the day after the first map update. Accepting marks
 * investigation member INV0005 for investigation and adds it to the day's gang investigations.
 * Refusing closes the gang. DayStarted uses 0 to mean "not yet recorded". For example, a first
 * update on day 6 makes the offer from day 7 on.
 */
using System;

/// <summary>
/// The woodsmen - 3 min start
/// </summary>
public class InYourFaceMission24 : InYourFaceBase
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
        var gang = GameManager.State.Gangs["WOODSMEN"];
        var investigation = gang.GetInvestigationMember("INV0005");
        investigation.ShouldBeInvestigated = true;
        DayManager.Instance.AddGangInvestigation("INV0005");
        IsDone = true;
        base.Accept();
    }

    public override void Refuse()
    {
        GameManager.State.Gangs["WOODSMEN"].Close();
        IsDone = true;
        base.Refuse();
    }
}
