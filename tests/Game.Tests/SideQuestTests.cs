using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class SideQuestTests
    {
        private readonly GameSession session;

        public SideQuestTests(GameSession session)
        {
            this.session = session;
        }

        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return Screens.Play(session, done, maxFrames);
        }

        [Fact]
        public void ASideQuestIsDispatchedJudgedAndReported()
        {
            // Whatever screen the player is on, nothing is loading when he starts.
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading, 600), session.Log.ToString());
            // The tutorials the player follows here are seen on a copy: the tests that follow see them as they were.
            TutorialSettings seen = GameSettings.Current.Tutorial;
            GameSettings.Current.Tutorial = new TutorialSettings();
            foreach (PropertyInfo flag in typeof(TutorialSettings).GetProperties().Where(p => p.CanWrite))
            {
                flag.SetValue(GameSettings.Current.Tutorial, flag.GetValue(seen));
            }
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            // Day 2 starts on the map; the clock moves on to just before the side quest's hour.
            GameManager.NewGame();
            GameManager.InitializeNewDay(2);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(() => GameManager.DayStarted, 3000), session.Log.ToString());
            SideQuestData data = SideQuestDatabase.Instance.GetNormalQuestsForDay(2).First();
            float hours = GameUtilities.DataTimeToGameTime(data.Time) - 0.01f - GameManager.State.HoursPassed;
            GameManager.State.UpdateDay(hours / GameManager.State.DayLengthInHours * GameManager.State.ActualDayLengthInSeconds);
            int money = GameManager.State.Jack.Money;

            // The quest comes up on the call list; clicking it opens the side quest's dispatch window.
            CallListItem item = null;
            Assert.True(Play(() => (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(i) is SideQuest)) != null, 6000), session.Log.ToString());
            SideQuest quest = (SideQuest)typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
            Assert.Equal(data.Id, quest.Id);
            Assert.True(Play(() =>
            {
                if (Object.FindObjectOfType<DispatchWindow>() == null || !Object.FindObjectOfType<DispatchWindow>().IsOpen)
                {
                    item.GetComponent<Button>().onClick.Invoke();
                }
                return Open<SideQuestDispatchWindow>() != null;
            }, 1200), session.Log.ToString());

            // The player sends his loyal officers, the strongest in the quest's stat first.
            int expected;
            Characteristics stat = data.Characteristics.GetCopCharacteristic(out expected);
            ResourceCard[] cards = MapCardList.Instance.GetComponentsInChildren<ResourceCard>().Where(c => c.Resource is Employee e && e.Stats.IsLoyal && DispatchWindow.CurrentDispatch.CanAcceptCard(c)).ToArray();
            foreach (ResourceCard card in cards.OrderByDescending(c => stat == Characteristics.None ? 0 : ((Employee)c.Resource).Stats[stat]).Take(quest.NumCops))
            {
                card.GetComponent<Button>().onClick.Invoke();
            }
            Employee[] cops = DispatchWindow.CurrentDispatch.Resources.OfType<Employee>().ToArray();
            Assert.NotEmpty(cops);
            Player.Program.Call("SideQuestDispatchWindow.Send");
            Assert.True(quest.OfficersSent);

            // They arrive; the result is judged and the report waits in the message list.
            Assert.True(Play(() => quest.IsCallFinished && MessageList.Instance.NumUnreadMessages > 0, 6000), session.Log.ToString());
            Assert.False(string.IsNullOrEmpty(quest.ResultText));
            Assert.Equal(stat == Characteristics.None || cops.Any(c => c.Stats[stat] >= expected), quest.IsSuccessfull);
            Assert.NotEmpty(quest.Changes);
            foreach (SideQuest.EmployeeChange change in quest.Changes.Values)
            {
                Assert.NotEqual(0, change.PChange);
                Assert.Equal(change.OriginalP + change.PChange, change.Cop.Stats.Professionalism);
            }

            // The report opens from the message list; closing it pays the reward.
            MessageListItem message = Object.FindObjectsOfType<MessageListItem>().First(m => m.Message == quest.Name);
            typeof(MessageListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(message, null);
            Assert.True(Play(() => Open<SideQuestReportWindow>() != null, 600), session.Log.ToString());
            Assert.True(Play(() =>
            {
                if (Open<SideQuestReportWindow>() != null && Time.frameCount % 30 == 15)
                {
                    Player.Program.Call("SideQuestReportWindow.Close");
                }
                return !WindowManager.AnyWindowOpen && Object.FindObjectOfType<SideQuestReportWindow>()?.IsOpen != true;
            }, 3000), session.Log.ToString());
            Assert.Equal(money + (quest.IsSuccessfull ? data.Money : 0), GameManager.State.Jack.Money);

            Assert.True(quest.IsSuccessfull);

            // Back to the main menu for the tests that follow.
            MainMenu menu = null;
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && (menu = Object.FindObjectOfType<MainMenu>()) != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GameSettings.Current.Tutorial = seen;
        }
    }
}
