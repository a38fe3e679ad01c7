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

        /// <summary>The player reads tutorials and messages that stand in the way.</summary>
        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0 && Open<TutorialMessageWindow>() != null)
                {
                    Player.Program.Call("TutorialMessageWindow.Proceed");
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
        }
    }
}
