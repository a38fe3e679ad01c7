/*
 * Tests the load calendar and the game's date settings. The first test saves two finished days,
 * returns to the main menu, and checks that closing the calendar lets the menu take the next
 * click. It then picks 3 November, confirms, and waits for day 1 to load in DayStart. The second
 * test checks that every day of the game falls in November or December and that snow starts within
 * those days.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class CalendarTests
    {
        private readonly GameSession session;

        public CalendarTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void ASavedNovemberDayIsPickedInTheCalendarAndLoaded()
        {
            // Days 1 and 2 finished and saved: day 1 is to be loaded on 3 November, day 2 on the 4th.
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            for (int day = 1; day <= 2; day++)
            {
                GameManager.InitializeNewDay();
                // Starting from OtherError, the assert fails unless SaveGame runs its callback
                // with Success before it returns.
                StorageResults saved = StorageResults.OtherError;
                GameManager.SaveGame(false, false, result => saved = result);
                Assert.Equal(StorageResults.Success, saved);
            }
            GameManager.GameOver();
            // The game is ended before the menu, so Load shows only the saves just written.
            ToTheMainMenu(session);

            // The calendar, opened by the main menu's Load, is left by its close; the main menu then takes the click on New game.
            CalendarWindow calendar = null;
            // The assignment inside the lambda keeps the opened window for the checks that follow.
            Assert.True(PlayLines("click LoadButton") && session.RunUntil(() => (calendar = Open<CalendarWindow>()) != null, 600), session.Log.ToString());
            Assert.True(PlayLines("click CalendarWindow(Clone)/Content/CloseButton", "click NewGameButton"), session.Log.ToString());
            // The calendar must have closed and New game's confirmation must be open; No then
            // keeps the player on the menu.
            Assert.True(session.RunUntil(() => !calendar.IsOpen && Open<ConfirmationWindow>() != null, 600), session.Log.ToString());
            Press<ConfirmationWindow>("Content/NoButton");
            Assert.True(PlayLines("click LoadButton"), session.Log.ToString());
            Assert.True(session.RunUntil(() => (calendar = Open<CalendarWindow>()) != null, 600), session.Log.ToString());
            // Single throws unless exactly one November button shows "3".
            CalendarDayButton third = calendar.transform.Find("Content/Months/November").GetComponentsInChildren<CalendarDayButton>()
                .Single(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == "3");
            StandIn.Pointer.Click(third.gameObject);
            Assert.True(StandIn.Pointer.Click("Content/Load"));
            Assert.True(session.RunUntil(() => Open<ConfirmationWindow>() != null, 600), session.Log.ToString());
            Press<ConfirmationWindow>("Content/YesButton");

            Assert.True(Play(session, () => SceneName == "DayStart" && !GameLevelManager.IsLoading && GameManager.State != null, 1800), session.Log.ToString());
            // Day 1 rather than 2 shows the picked date chose the save.
            Assert.Equal(1, GameManager.GameSave.LastDay.Day);
        }

        [Fact]
        public void EveryDayOfTheGameFallsInTheCalendarsMonthsAndSnowComesDuringIt()
        {
            GameParametersDatabase parameters = GameParametersDatabase.Instance;
            // Checks StartingDate plus 1 through plus NumDays + 1: with NumDays 30 and a start on
            // 31 October, that is 1 November to 1 December.
            for (int day = 0; day <= parameters.NumDays; day++)
            {
                Assert.Contains(parameters.StartingDate.AddDays(day + 1).Month, new[] { 11, 12 });
            }
            // Both bounds are inclusive: snow may start on day 1 or on the last day.
            Assert.InRange(parameters.SnowStartingDay, 1, parameters.NumDays);
        }
    }
}
