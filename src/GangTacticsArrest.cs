/*
 * Assignment that sends officers to arrest a gang's boss suspect through a tactics level. On
 * arrival, a message leads into the level named by the gang id. OnUpdate then waits until the
 * tactics state reports finished and records success or failure on the gang and the investigation.
 * Finally it clears the tactics state and finishes the assignment.
 */
using UnityEngine;

public class GangTacticsArrest : Assignment 
{
    SuspectInvestigation suspect;
    /// <summary>
    /// True from the moment the tactics level is loaded until its result has been handled.
    /// </summary>
    bool waitingForReturn;        

    public GangTacticsArrest(SuspectInvestigation suspect)
    {
        this.suspect = suspect;
        Location = new Location(suspect.DayLocationId);
    }

    public override string Title { get { return TextDatabase.Localize("InvestigationArrestTitle") + " " + suspect.FullName; } }

    public override string Description { get { return suspect.DayLocationDescription; } }

    /// <summary>
    /// The assignment expires when the shift ends.
    /// </summary>
    public override bool TimedOut { get { return GameManager.State.ShiftFinished; } }

    public Gang Gang { get { return suspect.Investigation.Gang; } }

    // ignore premature death on the road
    protected override bool CanDieOnTheRoad(Resource resource) { return false; }

    protected override void OnOfficersArrived()
    {
        // Chooses the day or night message art.
        var messageFile = GameManager.State.IsDay ? "TacticsDay" : "TacticsNight";        
        BaseWindowSingleton<GenericMessageWindow>.Instance.Show(this.Title, null, TextDatabase.Localize("TacticsCopsArrivedMessage"), AssetCategory.Messages, messageFile, string.Empty, MessageItemTypes.None, () =>
        {
            MusicManager.Instance.PauseMusic(2f);
            // The tactics state is prepared before the level loads.
            GameManager.State.Tactics.InitializeGangTactcis(this);
            GameLevelManager.LoadLevel(this.Gang.Id);
            this.waitingForReturn = true;
        });
    }

    protected override void OnUpdate(float deltaTime)
    {
        if (!waitingForReturn)
            return;

        if (GameManager.State.Tactics.IsFinished)
        {
            // Cleared first so that the result is applied only once.
            waitingForReturn = false;
            if (GameManager.State.Tactics.MissionSuccessful)
            {
                // Position 4 is the boss. DayGangDestroyed starts the three-day countdown to the
                // reward in Gang.StartTheDay.
                this.Gang.Members[4].IsArrested = true;
                this.Gang.DayGangDestroyed = GameManager.State.Day;

                // close investigation
                this.suspect.IsArrested = true;
                suspect.Investigation.IsUnderInvestigation = false;
                suspect.Investigation.CaseIsClosed = true;

                var title = TextDatabase.Localize("GangBossArrestTitle");
                var text = TextDatabase.Localize("GangBossArrestMessage");

                BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, string.Empty, text, AssetCategory.Gangs, this.Gang.Id + "_Eliminated", string.Empty, MessageItemTypes.Investigation);
            }
            else
            {
                // Gang.Close may leave the gang open while it still has a second chance, but the
                // case is closed either way.
                this.Gang.Close();
                suspect.Investigation.CaseIsClosed = true;

                // close gang
                var title = TextDatabase.Localize("GangFailTitle");
                var text = TextDatabase.Localize("GangFailMessage");

                BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, string.Empty, text, AssetCategory.Gangs, this.Gang.Id + "_Logo", string.Empty, MessageItemTypes.Investigation);
            }

            // The tactics state is cleared only after the outcome has been read.
            GameManager.State.Tactics.Clear();
            this.FinishCall();
        }
    }
}
