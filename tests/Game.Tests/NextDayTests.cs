using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class NextDayTests
    {
        private readonly GameSession session;

        public NextDayTests(GameSession session)
        {
            this.session = session;
        }

        /// <summary>What the player does between two days besides answering windows: keeps his officers at work, leaves the shop, clicks to go on.</summary>
        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return Screens.Play(session, done, maxFrames, () =>
            {
                if (Open<DayEndShopWindow>() != null)
                {
                    Press<DayEndShopWindow>("Content/NextButton");
                }
                else if (!Object.FindObjectsOfType<BaseWindow>().Any(w => w.CompletelyOpen))
                {
                    StandIn.Engine.Click(0);
                }
                Answer();
            });
        }

        [Fact]
        public void TheShiftEndsTheDayIsSavedAndTheNextDayStarts()
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            // The tutorials the player follows here are seen on a copy: the tests that follow see them as they were.
            TutorialSettings seen = SeeTutorialsOnACopy();
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            // Day 1 on the map, its shift over, two arrests made.
            GameManager.NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
            GameManager.State.DayStats.CriminalsArrested = 2;
            GameManager.State.UpdateDay(GameManager.State.ActualDayLengthInSeconds);
            Assert.True(GameManager.State.ShiftFinished);
            int tabs = GameManager.State.Jack.Tabs + GameManager.State.DayStats.GetTabs(DayStatTypes.CriminalsArrested);
            MapTopPanel old = Object.FindObjectOfType<MapTopPanel>();
            GameLevelManager.LoadLevel("Map");

            // The map offers to end the day; ShiftEnd counts the day's tabs, opens the shop, then tomorrow's shift.
            MapTopPanel panel = null;
            Assert.True(session.RunUntil(() => SceneName == "Map" && (panel = Object.FindObjectOfType<MapTopPanel>()) != null && panel != old && panel.EndTheDayVisible && MessageList.Instance.NumUnreadMessages == 0, 3000), session.Log.ToString());
            StandIn.Pointer.Click(Object.FindObjectOfType<EndTheDayButton>().gameObject);
            Assert.True(session.RunUntil(() => SceneName == "ShiftEnd", 600), session.Log.ToString());
            Assert.True(Play(() => Open<TomorrowShiftSelectWindow>() != null && WindowManager.TopMostWindow is TomorrowShiftSelectWindow && Object.FindObjectsOfType<UnitInfoCard>().Length > 0, 6000), session.Log.ToString());
            Assert.False(GameManager.DayStarted);
            Assert.Equal(tabs, GameManager.State.Jack.Tabs);
            Assert.Equal(0, GameManager.State.DayStats.CriminalsArrested);

            // Two officers are picked for tomorrow; ending the day saves it at the checkpoint and starts day 2.
            string[] picked = Object.FindObjectsOfType<UnitInfoCard>().Where(c => c.Employee != null).Take(2).Select(c =>
            {
                StandIn.Pointer.Click(c.gameObject);
                Assert.True(c.Employee.IsOrderedToWork);
                return c.Employee.Id;
            }).ToArray();
            Press<TomorrowShiftSelectWindow>("Content/Buttons/EndDayButton");
            Assert.True(Play(() => SceneName == "DayStart", 3000), session.Log.ToString());
            Assert.Equal(1, GameManager.GameSave.LastDay.Day);
            Assert.Equal(tabs, GameManager.GameSave.LastDay.Jack.Tabs);
            Assert.Equal(2, GameManager.State.Day);

            // The morning: the shift starts, the radio plays, the map opens on day 2.
            Assert.True(Play(() => SceneName == "ShiftStart", 6000), session.Log.ToString());
            // Who was picked comes to work or stays home; nobody else is called in.
            EmployeeCollection employees = GameManager.State.Employees;
            Assert.Equal(picked.OrderBy(id => id), employees.CurrentShift.Concat(employees.AbsentEmployees).Select(e => e.Id).OrderBy(id => id));
            Assert.True(Play(() => SceneName == "RadioRoom", 6000), session.Log.ToString());
            Assert.True(Play(() => SceneName == "Map" && GameManager.DayStarted, 6000), session.Log.ToString());
            Assert.Equal(2, GameManager.State.Day);

            // Back to the main menu, as the pause menu goes there, for the tests that follow.
            MainMenu menu = null;
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && (menu = Object.FindObjectOfType<MainMenu>()) != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GameSettings.Current.Tutorial = seen;
        }
    }
}
