using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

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

        private static string Scene => SceneManager.GetActiveScene().name;

        private static T Open<T>() where T : BaseWindow
        {
            T window = Object.FindObjectOfType<T>();
            return window != null && window.CompletelyOpen ? window : null;
        }

        /// <summary>What the player does at the end of the day: follows tutorials, leaves the shop, clicks to go on.</summary>
        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0)
                {
                    BaseWindow message = Object.FindObjectsOfType<BaseWindow>().FirstOrDefault(w => w.CompletelyOpen && (w is EmployeeMessageWindow || w is EmployeeMessageWithoutStatsWindow || w is PerkEarnedWindow));
                    if (message != null)
                    {
                        Player.Program.Call(message.GetType().Name + ".Close");
                    }
                    else if (Open<TutorialMessageWindow>() != null)
                    {
                        Player.Program.Call("TutorialMessageWindow.Proceed");
                    }
                    else if (Open<CopLevelUpWindow>() != null)
                    {
                        Player.Program.Call("CopLevelUpWindow.OnNextButton");
                    }
                    else if (Open<ShiftInventoryScreen>() != null)
                    {
                        Player.Program.Call("ShiftInventoryScreen.OnButtonClicked");
                    }
                    else if (Open<DayEndShopWindow>() != null)
                    {
                        Player.Program.Call("DayEndShopWindow.Close");
                    }
                    else
                    {
                        StandIn.Engine.Click(0);
                    }
                }
                return done();
            }, maxFrames);
        }

        [Fact]
        public void TheShiftEndsTheDayIsSavedAndTheNextDayStarts()
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            // Day 1 on the map, its shift over.
            GameManager.NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
            GameManager.State.UpdateDay(GameManager.State.ActualDayLengthInSeconds);
            Assert.True(GameManager.State.ShiftFinished);
            GameLevelManager.LoadLevel("Map");
            Assert.True(session.RunUntil(() => Scene == "Map" && Object.FindObjectOfType<MapTopPanel>() != null && Object.FindObjectOfType<MapTopPanel>().EndTheDayVisible, 3000), session.Log.ToString());
            Assert.True(session.RunUntil(() => MessageList.Instance.NumUnreadMessages == 0, 600), session.Log.ToString());
            Object.FindObjectOfType<EndTheDayButton>().GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(session.RunUntil(() => Scene == "ShiftEnd", 600), session.Log.ToString());
            Assert.True(Play(() => Open<TomorrowShiftSelectWindow>() != null && Object.FindObjectsOfType<UnitInfoCard>().Length > 0 && WindowManager.TopMostWindow is TomorrowShiftSelectWindow, 6000), session.Log.ToString());
            UnitInfoCard card = Object.FindObjectsOfType<UnitInfoCard>().First(c => c.Employee != null);
            typeof(UIListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(card, null);
            Assert.True(card.Employee.IsOrderedToWork);
            Player.Program.Call("TomorrowShiftSelectWindow.EndDay");
            Assert.True(Play(() => Scene == "DayStart", 3000), session.Log.ToString());
            Assert.Equal(2, GameManager.State.Day);
            Assert.Equal(1, GameManager.GameSave.LastDay.Day);
            Assert.True(Play(() => Scene == "ShiftStart", 6000), session.Log.ToString());
            Assert.True(Play(() => Scene == "RadioRoom", 6000), session.Log.ToString());
            Assert.True(Play(() => Scene == "Map", 6000), session.Log.ToString());
        }
    }
}
