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
    public class DayFlowTests
    {
        private readonly GameSession session;

        public DayFlowTests(GameSession session)
        {
            this.session = session;
        }

        private bool Play(System.Func<bool> done, int maxFrames)
        {
            return Screens.Play(session, done, maxFrames);
        }

        [Fact]
        public void TheFirstDaysCallIsDispatchedAnsweredAndReported()
        {
            // The player starts once the screen he is on has faded in.
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            GameManager.NewGame();
            GameSettings.Current.Tutorial.TextQuestTutorial = false;
            GameLevelManager.LoadLevel("DayStart");
            Assert.True(session.RunUntil(() => SceneName == "DayStart" && Object.FindObjectOfType<DayStartScreen>() != null, 600), session.Log.ToString());
            Assert.Equal(1, GameManager.State.Day);
            // The day counter waits for the player to press Submit.
            Assert.True(session.RunUntil(() =>
            {
                if (Time.frameCount % 60 == 0)
                {
                    Player.Program.Call("press Submit");
                }
                return SceneName == "ShiftStart";
            }, 3000), session.Log.ToString());
            Assert.True(Play(() => SceneName == "Map" && GameManager.DayStarted, 12000), session.Log.ToString());

            // The day's first call comes up on the call list; clicking it (after the map's tutorial) opens its dispatch window.
            CallListItem item = null;
            Assert.True(Play(() => (item = Object.FindObjectOfType<CallListItem>()) != null, 6000), session.Log.ToString());
            FieldInfo call = typeof(CallListItem).GetField("call", BindingFlags.NonPublic | BindingFlags.Instance);
            Crime crime = (Crime)call.GetValue(item);
            Assert.True(CrimeDatabase.Instance.ContainsId(crime.Id));
            // He reads it a few seconds first: it is still open.
            Play(() => false, 480);
            Assert.False(crime.TimedOut);
            Assert.True(Play(() =>
            {
                if (Object.FindObjectOfType<DispatchWindow>() == null && Open<TutorialMessageWindow>() == null)
                {
                    StandIn.Pointer.Click(item.gameObject);
                }
                return Open<CrimeDispatchWindow>() != null;
            }, 1200), session.Log.ToString());

            // An officer's card goes into the window, and the window sends him.
            ResourceCard card = null;
            Assert.True(Play(() => (card = MapCardList.Instance.GetComponentsInChildren<ResourceCard>().FirstOrDefault(c => DispatchWindow.CurrentDispatch.CanAcceptCard(c))) != null, 600),
                string.Join(",", MapCardList.Instance.GetComponentsInChildren<ResourceCard>().Select(c => c.Resource + ":" + c.IsInteractable + ":" + (c.Resource as Employee)?.Stats.IsLoyal + ":" + c.Resource.IsOnAMission)));
            Employee cop = (Employee)card.Resource;
            StandIn.Pointer.Click(card.gameObject);
            Assert.Contains(cop, DispatchWindow.CurrentDispatch.Resources);
            Press<CrimeDispatchWindow>("Content/SendButton");
            Assert.True(crime.OfficersSent);
            int professionalism = cop.Stats.Professionalism;

            // He drives there; on arrival the text quest asks what he does, under its tutorial: his click on an option waits while the
            // tutorial's dark screen covers the quest, and goes in once he has read the tutorial.
            Assert.True(Screens.Play(session, () => crime.OfficersArrived && Open<TextQuestWindow>() != null && Open<TutorialMessageWindow>() != null, 6000, () => { }), session.Log.ToString());
            TextQuestOptionButton option = Open<TextQuestWindow>().GetComponentsInChildren<TextQuestOptionButton>().First(o => o.Interactable);
            Player.Program.Lines.Enqueue("click " + option.transform.parent.name + "/" + option.name);
            session.RunUntil(() => { Player.Program.Tick(); return false; }, 300);
            Assert.False(option.IsChosen);
            Assert.True(Play(() => { Player.Program.Tick(); return option.IsChosen; }, 1800), session.Log.ToString());
            Assert.Null(Open<TutorialMessageWindow>());
            for (int i = 0; i < 30 && Open<TextQuestWindow>() != null; i++)
            {
                TextQuestWindow quest = Open<TextQuestWindow>();
                Click(quest.GetComponentsInChildren<TextQuestOptionButton>().First(o => o.Interactable));
                Click(quest.GetComponentsInChildren<UnitInfoCard>().First(c => c.Employee == cop));
                ConfirmTextQuest();
                session.RunUntil(() => false, 120);
            }

            // The report follows, and the call's result lands in the game state.
            Assert.True(Play(() => crime.IsCallFinished && crime.Result != null && Open<CrimeReportWindow>() != null, 600), session.Log.ToString());
            Assert.True(crime.Result.ProfessionalismChanges.ContainsKey(cop.Id));
            Assert.Equal(professionalism + crime.Result.ProfessionalismChanges[cop.Id].Change, cop.Stats.Professionalism);
            Assert.True(crime.Result.Result.IsSuccess() ? GameManager.State.Stats.CrimesSolved == 1 : GameManager.State.Stats.CrimesFailed >= 1);
            DayStats day = GameManager.State.DayStats;
            Assert.Equal(crime.Result.Result.Has(CrimeResults.SuspectArrested) ? 1 : 0, day.CriminalsArrested);
            // The officer's card in the report shows his professionalism as it was, then as it is.
            TMPro.TextMeshProUGUI number = Open<CrimeReportWindow>().GetComponentInChildren<ProfessionalismAnimation>().transform.Find("Number").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.Equal(professionalism.ToString(), number.text);
            Assert.True(session.RunUntil(() => number.text == cop.Stats.Professionalism.ToString(), 900), number.text);
            Assert.True(Play(() => !WindowManager.AnyWindowOpen, 3000), session.Log.ToString());

            // The day's next call, left alone, runs out before the shift ends.
            Crime next = null;
            Assert.True(Play(() => (next = Object.FindObjectsOfType<CallListItem>().Select(i => call.GetValue(i) as Crime).FirstOrDefault(c => c != null && c != crime)) != null, 6000), session.Log.ToString());
            Assert.True(Play(() => next.TimedOut, 3600), session.Log.ToString());
            Assert.True(GameManager.State.HoursPassed < GameManager.State.DayLengthInHours);
        }

        [Fact]
        public void DayZerosCallIsSentWithItsTwoOfficersThroughTheStoryScenesAndTheInvestigationToDayOne()
        {
            // Day zero on the map: the player reads the pin's tutorial and clicks its call's pin straight after (the click waits
            // for the tutorial to close).
            TutorialSettings seen = NewGameOnTheMap(session, 0);
            GameSettings.Current.Tutorial.FirstPinTutorial = false;
            int logStart = session.Log.ToString().Length;
            Assert.True(Screens.Play(session, () => Map.ShowingPinTutorial, 600, () => { }), session.Log.ToString());
            Assert.True(PlayLines("click MessagePanel/ContinueButton", "click MapPin(Clone)"), session.Log.ToString());
            Assert.True(Play(() => Open<CrimeDispatchWindow>() != null && Open<TutorialMessageWindow>() == null, 1200), session.Log.ToString());
            Assert.IsType<DayZeroAssignment>(DispatchWindow.CurrentDispatch.Assignment);

            // Both officers of the day go into the window; together they have the professionalism the call needs, and Send sends them.
            ResourceCard[] cards = MapCardList.Instance.GetComponentsInChildren<ResourceCard>();
            Assert.Equal(2, cards.Length);
            foreach (ResourceCard card in cards)
            {
                StandIn.Pointer.Click(card.gameObject);
            }
            Assert.True(Press<CrimeDispatchWindow>("Content/SendButton"));

            // On arrival the story scenes play, then the investigation's board opens; its frames dragged into their order and the
            // suspect indicted, the next story scenes lead to the car wash, whose Go ends day zero at the next day's start.
            Assert.True(Play(() => Open<InvestigationScreen>() is InvestigationScreen board && board.HasFocus, 12000), session.Log.ToString());
            Assert.True(GameManager.GameSave.DayZero.ReachedInvestigation);
            Assert.True(PlayLines(Enumerable.Range(1, 5).Select(i => $"drag Slot{i}/InvestigationFrame(Clone) Sequence/Slot{i}").Concat(new[] { "click IndictButton", "click IndictButton" }).ToArray()), session.Log.ToString());
            AssaultScreen assault = null;
            Assert.True(Play(() => (assault = Open<AssaultScreen>()) != null && assault.HasFocus, 12000), session.Log.ToString());
            Button go = assault.transform.Find("Content/DayZeroButtons/Go").GetComponent<Button>();
            Assert.True(Play(() => go.interactable && Object.FindObjectOfType<TutorialMessageWindow>() == null, 1200), session.Log.ToString());
            StandIn.Pointer.Click(go.gameObject);
            Assert.True(Play(() => SceneName == "DayStart" && GameManager.State.Day == 1 && Settled(), 12000), session.Log.ToString());
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString().Substring(logStart));
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            BackToTheMainMenu(session, seen);
        }

        [Fact]
        public void DayOnesPinClickedStraightAfterItsTutorialOpensTheDispatch()
        {
            // The pin's tutorial holds the dispatch a second after its window has gone: the click waits for that too.
            TutorialSettings seen = NewGameOnTheMap(session, 1);
            GameSettings.Current.Tutorial.CrimePinTutorial = false;
            Assert.True(Screens.Play(session, () => TutorialMessageWindow.ShowingMapPinTutorial, 6000, () => { }), session.Log.ToString());
            Assert.True(PlayLines("click MessagePanel/ContinueButton", "click MapPin(Clone)"), session.Log.ToString());
            Assert.True(Play(() => Open<CrimeDispatchWindow>() != null, 600), session.Log.ToString());
            BackToTheMainMenu(session, seen);
        }
    }
}
