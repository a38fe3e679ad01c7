using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    /// <summary>The jobs on the map's windows and cards, each from a known day on the map.</summary>
    [Collection("Game")]
    public class MapWindowTests
    {
        private readonly GameSession session;

        public MapWindowTests(GameSession session)
        {
            this.session = session;
        }

        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return Screens.Play(session, done, maxFrames);
        }

        /// <summary>A new game on that day, on the map once the day has started.</summary>
        private void StartDayOnTheMap(int day)
        {
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading, 600), session.Log.ToString());
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            GameManager.InitializeNewDay(day);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(() => GameManager.DayStarted && !GameLevelManager.IsLoading, 3000), session.Log.ToString());
        }

        private void BackToTheMainMenu()
        {
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && Object.FindObjectOfType<MainMenu>() != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
        }

        private static Assignment CallOf(CallListItem item)
        {
            return (Assignment)typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
        }

        [Fact]
        public void TwoCopsAndTheSniperAreSentToACall()
        {
            StartDayOnTheMap(GameParametersDatabase.Instance.SniperStartDay);
            Sniper sniper = GameManager.State.Sniper;
            Assert.True(sniper.IsUnlocked);

            // The day's first crime comes up on the call list; clicking it opens its dispatch window.
            CallListItem item = null;
            Assert.True(Play(() => (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => CallOf(i) is Crime)) != null, 6000), session.Log.ToString());
            Crime crime = (Crime)CallOf(item);
            Assert.True(Play(() =>
            {
                if (Object.FindObjectOfType<DispatchWindow>()?.IsOpen != true && !WindowManager.AnyWindowOpen)
                {
                    item.GetComponent<Button>().onClick.Invoke();
                }
                return Open<CrimeDispatchWindow>() != null;
            }, 1200), session.Log.ToString());

            // Two loyal officers' cards and the sniper's card go into the window's slots.
            ResourceCard[] cards = MapCardList.Instance.GetComponentsInChildren<ResourceCard>();
            ResourceCard sniperCard = cards.Single(c => c.Resource is Sniper);
            ResourceCard[] copCards = cards.Where(c => c.Resource is Employee e && e.Stats.IsLoyal && DispatchWindow.CurrentDispatch.CanAcceptCard(c)).Take(2).ToArray();
            Assert.Equal(2, copCards.Length);
            foreach (ResourceCard card in copCards.Append(sniperCard))
            {
                card.GetComponent<Button>().onClick.Invoke();
            }
            Assert.Equal(copCards.Select(c => c.Resource).Append(sniper), DispatchWindow.CurrentDispatch.Resources);
            Player.Program.Call("CrimeDispatchWindow.Send");
            Assert.True(crime.OfficersSent);
            Assert.True(sniper.IsOnAMission);

            // They drive there and answer the call; the sniper comes back one energy point down.
            Assert.True(Play(() =>
            {
                TextQuestWindow quest = Open<TextQuestWindow>();
                if (quest != null && Time.frameCount % 30 == 15)
                {
                    Click(quest.GetComponentsInChildren<TextQuestOptionButton>().First(o => o.Interactable));
                    UnitInfoCard cop = quest.GetComponentsInChildren<UnitInfoCard>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
                    if (cop != null)
                    {
                        Click(cop);
                    }
                    Player.Program.Call("TextQuestWindow.Confirm");
                }
                return crime.IsCallFinished;
            }, 12000), session.Log.ToString());
            Assert.Equal(sniper.MaxEnergy - 1, sniper.Energy);
            BackToTheMainMenu();
        }

        private static string Shown(EmployeeInfoWindow window, string text)
        {
            return ((TMPro.TextMeshProUGUI)typeof(EmployeeInfoWindow).GetField(text, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window)).text;
        }

        [Fact]
        public void ThePersonnelScreenShowsEveryCopAndHisInfoPagesOn()
        {
            StartDayOnTheMap(1);
            // The affairs hub's Personnel button (AffairsScreen.OpenPersonnel) opens the screen with a card for each officer.
            BaseWindowSingleton<PersonnelScreen>.Instance.Show();
            Assert.True(Play(() => Open<PersonnelScreen>() != null, 600), session.Log.ToString());
            UnitInfoCard[] cards = Open<PersonnelScreen>().GetComponentsInChildren<UnitInfoCard>();
            Assert.Equal(GameManager.State.Employees.Employees, cards.Select(c => c.Employee));

            // A click on the second card shows that officer; Next and Previous page through the staff.
            Click(cards[1]);
            EmployeeInfoWindow info = null;
            Assert.True(Play(() => (info = Open<EmployeeInfoWindow>()) != null, 600), session.Log.ToString());
            Assert.Equal(cards[1].Employee.FirstName, Shown(info, "Name"));
            foreach ((string button, int index) in new[] { ("Next", 2), ("Previous", 1), ("Previous", 0) })
            {
                Player.Program.Call("EmployeeInfoWindow." + button);
                Employee cop = cards[index].Employee;
                Assert.True(Play(() => Shown(info, "Surname") == cop.Surname && info.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("WindowVisible"), 600),
                    button + " shows " + Shown(info, "Name") + " " + Shown(info, "Surname") + "\n" + session.Log.ToString());
                Assert.Equal(cop.FirstName, Shown(info, "Name"));
            }
            Player.Program.Call("EmployeeInfoWindow.OnCloseButton");
            Player.Program.Call("PersonnelScreen.OnButtonClicked");
            Assert.True(Play(() => Object.FindObjectOfType<PersonnelScreen>()?.IsOpen != true && Object.FindObjectOfType<EmployeeInfoWindow>()?.IsOpen != true, 600), session.Log.ToString());
            BackToTheMainMenu();
        }
    }
}
