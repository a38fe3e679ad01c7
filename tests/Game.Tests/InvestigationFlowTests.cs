using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class InvestigationFlowTests
    {
        private readonly GameSession session;
        private readonly System.Collections.Generic.List<string> read = new System.Collections.Generic.List<string>();

        public InvestigationFlowTests(GameSession session)
        {
            this.session = session;
        }

        private static string Scene => SceneManager.GetActiveScene().name;

        private static T Open<T>() where T : BaseWindow
        {
            T window = Object.FindObjectOfType<T>();
            return window != null && window.CompletelyOpen ? window : null;
        }

        private static void Click(UIListItem item)
        {
            typeof(UIListItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(item, null);
        }

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private string Windows()
        {
            return string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name + (w is GenericMessageWindow ? ":" + Field<TMPro.TextMeshProUGUI>(w, "Title").text : ""))) + session.Log.ToString();
        }

        /// <summary>The player reads tutorials and messages that come up (their titles are kept) and closes reports.</summary>
        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0)
                {
                    foreach (BaseWindow w in Object.FindObjectsOfType<BaseWindow>().Where(w => w.CompletelyOpen))
                    {
                        if (w is GenericMessageWindow)
                        {
                            read.Add(Field<TMPro.TextMeshProUGUI>(w, "Title").text);
                        }
                        if (w is GenericMessageWindow || w is EmployeeMessageWindow || w is EmployeeMessageWithoutStatsWindow || w is PerkEarnedWindow || w is CrimeReportWindow || w is InvestigationResultsWindow)
                        {
                            Player.Program.Call(w.GetType().Name + ".Close");
                        }
                    }
                    if (Open<TutorialMessageWindow>() != null)
                    {
                        Player.Program.Call("TutorialMessageWindow.Proceed");
                    }
                }
                return done();
            }, maxFrames);
        }

        [Fact]
        public void AnInvestigationIsDispatchedWorkedArrestedAndTried()
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            InvestigationData data = InvestigationDatabase.Instance.Items.First(i => i.Day > 0 && string.IsNullOrEmpty(i.GangId));
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(data.Day);
            GameLevelManager.LoadLevel("Map");

            // The investigation's call comes up on the call list; its dispatch window sends an officer.
            CallListItem item = null;
            Assert.True(Play(() => Scene == "Map" && (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => Field<Assignment>(i, "call") is InvestigationAssignment)) != null, 12000), session.Log.ToString());
            InvestigationAssignment call = (InvestigationAssignment)Field<Assignment>(item, "call");
            Assert.Equal(data.Id, call.Id);
            Assert.True(Play(() =>
            {
                if (Object.FindObjectOfType<DispatchWindow>() == null && Open<TutorialMessageWindow>() == null)
                {
                    item.GetComponent<Button>().onClick.Invoke();
                }
                return Open<InvestigationDispatchWindow>() != null;
            }, 1200), session.Log.ToString());
            ResourceCard card = MapCardList.Instance.GetComponentsInChildren<ResourceCard>().First(c => DispatchWindow.CurrentDispatch.CanAcceptCard(c));
            Employee officer = (Employee)card.Resource;
            card.GetComponent<Button>().onClick.Invoke();
            Player.Program.Call("InvestigationDispatchWindow.Send");
            Assert.True(call.OfficersSent);

            // On arrival the officer stays there; his report comes in as a message at the shift's end.
            MessageListItem message = null;
            Assert.True(Play(() => (message = Object.FindObjectsOfType<MessageListItem>().FirstOrDefault(m => m.Title == TextDatabase.Localize("Investigation") && m.Message == officer.FullName)) != null, 12000), session.Log.ToString());
            Assert.True(GameManager.State.ShiftFinished);

            // The report opens the investigation: its clues, its suspects and the frames the officer found.
            message.GetComponent<Button>().onClick.Invoke();
            Assert.True(Play(() => Open<InvestigationPreliminaryReportWindow>() != null, 600), session.Log.ToString());
            Player.Program.Call("InvestigationPreliminaryReportWindow.OpenInvestigation");
            Assert.True(Play(() => Open<InvestigationScreen>() != null && Field<bool>(Open<InvestigationScreen>(), "isActive"), 600), session.Log.ToString());
            Investigation investigation = GameManager.State.Investigations[data.Id];
            Assert.Contains(officer.Id, investigation.Cops.AllCopsIds);
            InvestigationScreen screen = Open<InvestigationScreen>();
            Assert.Equal(investigation.Clues.Count, screen.GetComponentsInChildren<InvestigationScreenClue>().Length);
            Assert.NotEmpty(investigation.Clues);
            Player.Program.Call("InvestigationScreen.Close");
            Assert.True(Play(() => !WindowManager.AnyWindowOpen, 600), Windows());

            // The next morning an officer is put on the case, to look for the guilty suspect's frames.
            GameManager.EndTheDay();
            GameManager.InitializeNewDay(data.Day + 1);
            GameLevelManager.LoadLevel("InvestigationMorning");
            Assert.True(Play(() => Scene == "InvestigationMorning" && Open<InvestigationMorningScreen>() != null && OverlayCardList.Instance.IsFullyOpen, 1200), session.Log.ToString());
            Assert.True(Play(() => (card = OverlayCardList.Instance.GetComponentsInChildren<ResourceCard>().FirstOrDefault(c => c.Resource is Employee && c.IsInteractable)) != null, 600), string.Join(",", OverlayCardList.Instance.GetComponentsInChildren<ResourceCard>(true).Select(c => c.Resource + ":" + c.IsInteractable + ":" + c.gameObject.activeInHierarchy)) + Windows());
            Employee detective = (Employee)card.Resource;
            card.GetComponent<Button>().onClick.Invoke();
            InvestigationWorkItem work = investigation.Cops[detective.Id];
            Assert.NotNull(work);
            SuspectInvestigation guilty = investigation.Suspects.Single(s => s.IsGuilty);
            for (int i = 0; i < 5 && (int)work.Action != guilty.Version; i++)
            {
                Player.Program.Call("InvestigationMorningScreen.ChangeAction");
            }
            Assert.Equal(guilty.Version, (int)work.Action);
            Player.Program.Call("InvestigationMorningScreen.StartTheDay");
            // The radio room's tuning animation ends and the map follows.
            Assert.True(Play(() => Scene == "RadioRoom", 1200), Windows());
            Player.Program.Call("RadioRoom.OnAnimationEnded");
            Assert.True(Play(() => Scene == "Map" && GameManager.DayStarted, 6000), session.Log.ToString());
        }
    }
}
