using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.Screens;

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

        private static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        /// <summary>The windows open, and the log.</summary>
        private string Windows()
        {
            return string.Join(",", Object.FindObjectsOfType<BaseWindow>().Where(w => w.IsOpen).Select(w => w.name + (w is GenericMessageWindow ? ":" + Field<TMPro.TextMeshProUGUI>(w, "Title").text : ""))) + session.Log.ToString();
        }

        /// <summary>An officer who is not tired or drunk has no accident on the road.</summary>
        private static bool Rested(ResourceCard card)
        {
            return card.Resource is Employee e && !e.Stats.IsTired && !e.Stats.IsDrunk;
        }

        /// <summary>The player reads the windows that come up (their titles are kept) and answers them.</summary>
        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return Screens.Play(session, done, maxFrames, () =>
            {
                read.AddRange(Object.FindObjectsOfType<BaseWindow>().Where(w => w.CompletelyOpen).Select(w => w is GenericMessageWindow ? Field<TMPro.TextMeshProUGUI>(w, "Title").text : w.GetType().Name));
                Answer();
            });
        }

        [Fact]
        public void AnInvestigationIsDispatchedWorkedArrestedAndTried()
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            int logStart = session.Log.ToString().Length;
            InvestigationData data = InvestigationDatabase.Instance.Items.First(i => i.Day > 0 && string.IsNullOrEmpty(i.GangId));
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(data.Day);
            GameLevelManager.LoadLevel("Map");

            // The investigation's call comes up on the call list; its dispatch window sends an officer.
            CallListItem item = null;
            Assert.True(Play(() => SceneName == "Map" && (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => Field<Assignment>(i, "call") is InvestigationAssignment)) != null, 12000), Windows());
            InvestigationAssignment call = (InvestigationAssignment)Field<Assignment>(item, "call");
            Assert.Equal(data.Id, call.Id);
            Assert.True(Play(() =>
            {
                if (Object.FindObjectOfType<DispatchWindow>() == null && Open<TutorialMessageWindow>() == null)
                {
                    StandIn.Pointer.Click(item.gameObject);
                }
                return Open<InvestigationDispatchWindow>() != null;
            }, 1200), Windows());
            ResourceCard card = MapCardList.Instance.GetComponentsInChildren<ResourceCard>().First(c => DispatchWindow.CurrentDispatch.CanAcceptCard(c) && Rested(c));
            Employee officer = (Employee)card.Resource;
            StandIn.Pointer.Click(card.gameObject);
            Press<InvestigationDispatchWindow>("Content/SendButton");
            Assert.True(call.OfficersSent);

            // On arrival the officer stays there; his report comes in as a message at the shift's end.
            MessageListItem message = null;
            Assert.True(Play(() => (message = Object.FindObjectsOfType<MessageListItem>().FirstOrDefault(m => m.Title == TextDatabase.Localize("Investigation") && m.Message == officer.FullName)) != null, 12000), Windows());
            Assert.True(GameManager.State.ShiftFinished);

            // The report opens the investigation: its clues, its suspects and the frames the officer found.
            StandIn.Pointer.Click(message.gameObject);
            Assert.True(Play(() => Open<InvestigationPreliminaryReportWindow>() != null, 600), Windows());
            Press<InvestigationPreliminaryReportWindow>("Content/OpenButton");
            Assert.True(Play(() => Open<InvestigationScreen>() != null && Field<bool>(Open<InvestigationScreen>(), "isActive"), 600), Windows());
            Investigation investigation = GameManager.State.Investigations[data.Id];
            Assert.Contains(officer.Id, investigation.Cops.AllCopsIds);
            InvestigationScreen screen = Open<InvestigationScreen>();
            Assert.Equal(investigation.Clues.Count, screen.GetComponentsInChildren<InvestigationScreenClue>().Length);
            Assert.NotEmpty(investigation.Clues);
            Assert.True(Press(screen, "Content/CloseButton"));
            Assert.True(Play(() => !WindowManager.AnyWindowOpen, 600), Windows());

            // The next morning an officer is put on the case, to look for the guilty suspect's frames.
            GameManager.EndTheDay();
            GameManager.InitializeNewDay(data.Day + 1);
            GameLevelManager.LoadLevel("InvestigationMorning");
            Assert.True(Play(() => SceneName == "InvestigationMorning" && Open<InvestigationMorningScreen>() != null && OverlayCardList.Instance.IsFullyOpen, 1200), Windows());
            Assert.True(Play(() => (card = OverlayCardList.Instance.GetComponentsInChildren<ResourceCard>().FirstOrDefault(c => c.Resource is Employee && c.IsInteractable)) != null, 600), Windows());
            Employee detective = (Employee)card.Resource;
            StandIn.Pointer.Click(card.gameObject);
            Assert.NotNull(investigation.Cops[detective.Id]);
            // The button of his case card takes him off again, his card back on the list; put on anew, the card's arrow sets his task.
            Assert.True(PlayLines("click CopCard(Clone)"), Windows());
            Assert.Null(investigation.Cops[detective.Id]);
            Assert.True(card.IsInteractable && card.gameObject.activeInHierarchy);
            StandIn.Pointer.Click(card.gameObject);
            InvestigationWorkItem work = investigation.Cops[detective.Id];
            Assert.NotNull(work);
            SuspectInvestigation guilty = investigation.Suspects.Single(s => s.IsGuilty);
            for (int i = 0; i < 5 && (int)work.Action != guilty.Version; i++)
            {
                Assert.True(PlayLines("click CopCard(Clone)/Controls/Next"), Windows());
            }
            Assert.Equal(guilty.Version, (int)work.Action);
            Press<InvestigationMorningScreen>("Content/StartDayButton");
            // The radio room's tuning animation ends and the map follows.
            Assert.True(Play(() => SceneName == "RadioRoom", 1200), Windows());
            Player.Program.Call("RadioRoom.OnAnimationEnded");
            Assert.True(Play(() => SceneName == "Map" && GameManager.DayStarted, 6000), Windows());

            // Near the shift's end the officer's work is done and reported; the report opens the case.
            Assert.True(Play(() => (message = Object.FindObjectsOfType<MessageListItem>().FirstOrDefault(m => m.Title == investigation.Title)) != null, 12000), Windows());
            Assert.Contains(detective.Id, investigation.Cops.AllCopsIds);
            Assert.Equal(guilty.Version, investigation.Cops.LastVersionWorkedOn);
            // What the next days' work turns up besides: every frame of the guilty suspect's story.
            for (int frame = 1; frame <= 5; frame++)
            {
                guilty.AddFrame(frame);
            }
            StandIn.Pointer.Click(message.gameObject);
            Assert.True(Play(() => Open<InvestigationProgressWindow>() != null, 600), Windows());
            Press<InvestigationProgressWindow>("Content/OpenButton");
            Assert.True(Play(() => (screen = Open<InvestigationScreen>()) != null && Field<bool>(screen, "isActive") && !Field<InvestigationFramePanelManager>(screen, "FramesManager").DoingAnimation, 600), Windows());
            InvestigationFramePanelManager frames = Field<InvestigationFramePanelManager>(screen, "FramesManager");
            Assert.Same(guilty, frames.CurrentSuspect);

            // The player puts the frames in their order; the completed story asks to indict the suspect.
            DragFramesInOrder(session, screen, frames.CurrentPanel);
            Assert.True(Play(() => Open<SequenceCompletedPopup>() != null, 600), Windows());
            Press<SequenceCompletedPopup>("Content/IndictButton");
            Press<SequenceCompletedPopup>("Content/IndictButton");
            Assert.True(Play(() => guilty.Indicted && !WindowManager.AnyWindowOpen, 600), Windows());
            Assert.False(investigation.CanBeWorkedOn);

            // The suspect is to be arrested, at his day place or at his night place: the calls come up at once.
            Assert.True(Play(() => (item = Object.FindObjectsOfType<CallListItem>().FirstOrDefault(i => Field<Assignment>(i, "call") is InvestigationArrest a && Field<bool>(a, "isDayLocation"))) != null, 600), Windows());
            InvestigationArrest arrest = (InvestigationArrest)Field<Assignment>(item, "call");
            Assert.True(Play(() =>
            {
                if (Object.FindObjectOfType<DispatchWindow>() == null && Open<TutorialMessageWindow>() == null)
                {
                    StandIn.Pointer.Click(item.gameObject);
                }
                return Open<ArrestDispatchWindow>() != null;
            }, 1200), Windows());
            // Rested, sober officers go until their professionalism reaches what the arrest asks.
            int points = 0;
            foreach (ResourceCard c in MapCardList.Instance.GetComponentsInChildren<ResourceCard>().Where(c => DispatchWindow.CurrentDispatch.CanAcceptCard(c) && Rested(c)).ToList())
            {
                if (points < arrest.Professionalism)
                {
                    points += ((Employee)c.Resource).Stats.Professionalism;
                    StandIn.Pointer.Click(c.gameObject);
                }
            }
            Press<ArrestDispatchWindow>("Content/SendButton");
            Assert.True(arrest.OfficersSent);

            // He is there in daytime: the arrest is reported, and the court is told.
            Assert.True(Play(() => (message = Object.FindObjectsOfType<MessageListItem>().FirstOrDefault(m => m.Title == arrest.Title)) != null, 12000), Windows());
            Assert.True(guilty.IsArrested);
            StandIn.Pointer.Click(message.gameObject);
            Assert.True(Play(() => read.Contains(TextDatabase.Localize("InvestigationTrialTitle")) && !WindowManager.AnyWindowOpen, 1200), Windows());

            // The day after, the court's verdict comes: guilty; the case is closed.
            GameManager.EndTheDay();
            GameManager.InitializeNewDay(data.Day + 2);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(() => investigation.CaseIsClosed, 15000), Windows());
            Assert.True(guilty.IsConvicted);
            Assert.Contains(TextDatabase.Localize("InvestigationGuiltyTitle"), read);
            Assert.Equal(1, GameManager.State.DayStats.GuiltyVerdicts);
            Assert.True(Play(() => !WindowManager.AnyWindowOpen, 1200), Windows());
            Assert.Contains(nameof(InvestigationResultsWindow), read);
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));

            // The shift ends; the next test starts its own game.
            GameManager.EndTheDay();
        }
    }
}
