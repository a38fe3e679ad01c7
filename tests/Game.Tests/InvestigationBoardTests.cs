using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class InvestigationBoardTests
    {
        private readonly GameSession session;

        public InvestigationBoardTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void ACaseOpenedFromTheAffairsListIsSolvedWithItsGuiltySuspectSecond()
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            int logStart = session.Log.ToString().Length;
            InvestigationData data = InvestigationDatabase.Instance.Items.First(i => i.Day > 0 && string.IsNullOrEmpty(i.GangId) && i.Suspects.Count > 1);
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(data.Day);
            GameLevelManager.LoadLevel("Map");
            Assert.True(Play(session, () => SceneName == "Map" && GameManager.DayStarted && !WindowManager.AnyWindowOpen, 6000), session.Log.ToString());

            // A case under investigation with an officer on it, who last worked on the suspect just before the guilty one.
            Employee officer = GameManager.State.Employees.Employees.First();
            Investigation investigation = new Investigation(data.Id, officer);
            GameManager.State.Investigations.Add(investigation);
            investigation.Cops.AddCop(officer);
            SuspectInvestigation guilty = investigation.Suspects.Single(s => s.IsGuilty);
            int before = (investigation.Suspects.IndexOf(guilty) + investigation.Suspects.Count - 1) % investigation.Suspects.Count;
            investigation.Cops.LastVersionWorkedOn = investigation.Suspects[before].Version;
            for (int frame = 1; frame <= 5; frame++)
            {
                guilty.AddFrame(frame);
            }
            guilty.MakeAllFramesOld();

            // Affairs lists the cases with their officers; a click on one opens its board.
            BaseWindowSingleton<AffairsScreen>.Instance.OpenInvestigations();
            Assert.True(Play(session, () => Open<InvestigationListWindow>() != null, 600), session.Log.ToString().Substring(logStart));
            InvestigationListItem item = Open<InvestigationListWindow>().GetComponentsInChildren<InvestigationListItem>().Single();
            Assert.Equal(officer.Surname, item.GetComponentInChildren<EmployeeCard>().Employee.Surname);
            item.OpenInvestigation();
            InvestigationScreen screen = null;
            InvestigationFramePanelManager frames = null;
            Assert.True(Play(session, () => (screen = Open<InvestigationScreen>()) != null && screen.HasFocus
                && !(frames = (InvestigationFramePanelManager)typeof(InvestigationScreen).GetField("FramesManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen)).DoingAnimation, 600), session.Log.ToString().Substring(logStart));
            Assert.Same(investigation.Suspects[before], frames.CurrentSuspect);

            // Action1 switches to the next suspect once the board's move-back animation has ended.
            Player.Program.Call("press Action1");
            Assert.True(Play(session, () => frames.CurrentSuspect == guilty && !frames.DoingAnimation, 600), session.Log.ToString().Substring(logStart));

            // The frames in their order complete the story; the suspect is indicted.
            for (int frame = 1; frame <= 5; frame++)
            {
                frames.CurrentPanel.GetComponentsInChildren<InvestigationFrameSlot>().First(f => f.Frame != null && f.Frame.FrameId == frame).SendFrameToOtherList();
                session.RunUntil(() => false, 2);
            }
            Assert.True(Play(session, () => Open<SequenceCompletedPopup>() != null, 600), session.Log.ToString().Substring(logStart));
            Press<SequenceCompletedPopup>("Content/IndictButton");
            Press<SequenceCompletedPopup>("Content/IndictButton");
            Assert.True(Play(session, () => guilty.Indicted && !WindowManager.AnyWindowOpen, 600), session.Log.ToString().Substring(logStart));
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));

            // The shift ends; the next test starts its own game.
            GameManager.EndTheDay();
        }
    }
}
