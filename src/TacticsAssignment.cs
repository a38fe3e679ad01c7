/*
 * Assignment that hands a tactics mission to the shared tactics state when officers arrive and
 * finishes itself only after that state reports finished. Its start time comes from the data time
 * clamped between 0 and one hour before the day ends; officers cannot die on the way, and it times
 * out when the shift ends. On arrival, missions with informants show a clue screen, while the
 * others load the level named by the Id after a cop message, a music pause and a fade.
 */
using UnityEngine;
using System.Collections.Generic;

public class TacticsAssignment : Assignment
{
    private TacticsData data;
    private bool waitingForReturn;

    public TacticsAssignment(TacticsData data)
    {
        Id = data.Id;
        Location = new Location(LocationDatabase.Instance[data.LocationId]);
        // For a 24-hour day the time is clamped to 0..23, so the mission never starts in the last
        // hour.
        float actionTime = Mathf.Clamp(GameUtilities.DataTimeToGameTime(data.Time) + Random.Range(0, 1), 0f, GameManager.State.DayLengthInHours - 1);
        Time = actionTime;
        this.data = data;
    }

    public override string Title => TextDatabase.Localize(data.CrimeType);
    public override string Description => TextDatabase.Localize(Id + "_TEXT");
    public override bool TimedOut => GameManager.State.ShiftFinished;
    public Sprite TacticalMap => TacticsDatabase.GetTacticalMap();

    protected override bool CanDieOnTheRoad(Resource resource)
    {
        return false;
    }

    protected override void OnOfficersArrived()
    {
        // Each officer in the sorted list spends one energy before the tactics state is
        // initialized.
        var sortedEmployeeList = GetSortedEmployeeList(true);
        foreach (Employee copEmployee in sortedEmployeeList) {
            copEmployee.ConsumeEnergy(1);
        }
        GameManager.State.Tactics.InitializeTactcis(this);
        // Set after initialization so OnUpdate starts polling Tactics.IsFinished.
        waitingForReturn = true;
        if (data.HasInformants) {
            string messageImage = GameManager.State.IsDay ? "TacticsDay" : "TacticsNight";
            BaseWindowSingleton<GenericMessageWindow>.Instance.Show(Title, null, TextDatabase.Localize("TacticsCopsArrivedMessage"), AssetCategory.Messages,
                messageImage, string.Empty, MessageItemTypes.None,
                delegate () {
                    BaseWindowSingleton<TacticsClueScreen>.Instance.Show(data, true, delegate () {
                        // The tutorial wrap-up runs after the clue screen closes, and only while
                        // the clues tutorial has not ended.
                        if (!GameSettings.Current.Tutorial.TacticsCluesTutorialEnded) {
                            OnTutorialEnded();
                        }
                    });
                }, TextDatabase.Localize("Proceed"));
        } else {
            BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(GetRamdomCop(), TextDatabase.Localize("GasStationMissionMessage"), true, delegate () {
                MusicManager.Instance.PauseMusic(2f);
                ScreenFade.FadeOut(delegate () {
                    GameLevelManager.LoadLevel(data.Id, false);
                });
            });
        }
    }

    protected override void OnOfficersSent()
    {
        // Only TACTICS0001 schedules, at the current hour, a random officer's message that opens
        // the clues tutorial window.
        if (Id == "TACTICS0001") {
            DayManager.ScheduleAction(GameManager.State.HoursPassed, delegate () {
                Employee temp = AllocatedResources.FindAll(c => c.Type == ResourceTypes.Officer).GetRandomItem() as Employee;
                BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(temp, TextDatabase.Localize("TacticsCluesTutorialCopMessage"), false, delegate () {
                    BaseWindowSingleton<TacticsCluesTutorialWindow>.Instance.Show();
                });
            });
        }
    }

    protected override void OnUpdate(float deltaTime)
    {
        if (waitingForReturn) {
            if (GameManager.State.Tactics.IsFinished) {
                // The flag is cleared first, so Tactics.Clear and FinishCall run once per mission.
                waitingForReturn = false;
                GameManager.State.Tactics.Clear();
                FinishCall();
            }
        }
    }

    protected override void FailBecauseNoCopsArrived()
    {
        // Counts the failure in the day stats before the base failure handling.
        GameManager.State.DayStats.TacticsFailed++;
        base.FailBecauseNoCopsArrived();
    }

    private void OnTutorialEnded()
    {
        // Removes the loot handed out during the clues tutorial, then marks the tutorial ended and
        // saves the settings.
        if (GameManager.State.Tactics.CluesTutorialLoot != null) {
            foreach (string lootId in GameManager.State.Tactics.CluesTutorialLoot) {
                GameManager.State.Loot.Remove(lootId);
            }
        }
        GameSettings.Current.Tutorial.TacticsCluesTutorialEnded = true;
        GameSettings.Current.Save();
    }
}
