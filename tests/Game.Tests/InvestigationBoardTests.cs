/*
 * Drives one ordinary case through the player's inputs on the investigation board, from the
 * affairs list to the indictment of its guilty suspect. It runs inside the shared game session,
 * whose static state outlives each test, so it first waits for loads and fades to settle and then
 * starts a new game on the case's day. It plants the investigation, its officer and the guilty
 * suspect's five frames directly in the game state, then reaches the board only through clicks,
 * drags and key presses. Failure messages carry just the log written since logStart, so only this
 * test's output shows.
 */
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
            // More than one suspect is required so that the suspect before the guilty one is a
            // different suspect and one press of Action1 has somewhere to move from.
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
            // This is the guilty suspect's index minus one, wrapping around to the end of the
            // list. With three suspects and the guilty one at index 0 it gives (0 + 3 - 1) % 3 =
            // 2; with the guilty one at index 1 it gives 0.
            int before = (investigation.Suspects.IndexOf(guilty) + investigation.Suspects.Count - 1) % investigation.Suspects.Count;
            // The board opens on the suspect whose version was last worked on, which the assertion
            // after the board opens checks.
            investigation.Cops.LastVersionWorkedOn = investigation.Suspects[before].Version;
            // All five frames are given to the guilty suspect so that his sequence can be
            // completed further on.
            for (int frame = 1; frame <= 5; frame++)
            {
                guilty.AddFrame(frame);
            }
            guilty.MakeAllFramesOld();

            // Affairs lists the cases with their officers; the list's close goes back to the affairs hub, which opens it anew; a click on a
            // case opens its board.
            Assert.True(PlayLines("click AffairsButton", "click List/Investigations", "click InvestigationListWindow(Clone)/Content/CloseButton"), session.Log.ToString().Substring(logStart));
            // The list is clicked again only once the affairs hub is back and the list is gone, so
            // the click cannot land on the closing list.
            Assert.True(Play(session, () => Open<AffairsScreen>() != null && Open<InvestigationListWindow>() == null, 600), session.Log.ToString().Substring(logStart));
            Assert.True(PlayLines("click List/Investigations"), session.Log.ToString().Substring(logStart));
            Assert.True(Play(session, () => Open<InvestigationListWindow>() != null, 600), session.Log.ToString().Substring(logStart));
            InvestigationListItem item = Open<InvestigationListWindow>().GetComponentsInChildren<InvestigationListItem>().Single();
            Assert.Equal(officer.Surname, item.GetComponentInChildren<EmployeeCard>().Employee.Surname);
            item.OpenInvestigation();
            InvestigationScreen screen = null;
            InvestigationFramePanelManager frames = null;
            // FramesManager is a non-public field and is read by reflection. The wait also
            // requires its animation to have ended, because Action1 only switches suspects after
            // that.
            Assert.True(Play(session, () => (screen = Open<InvestigationScreen>()) != null && screen.HasFocus
                && !(frames = (InvestigationFramePanelManager)typeof(InvestigationScreen).GetField("FramesManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen)).DoingAnimation, 600), session.Log.ToString().Substring(logStart));
            Assert.Same(investigation.Suspects[before], frames.CurrentSuspect);

            // Action1 switches to the next suspect once the board's move-back animation has ended.
            Player.Program.Call("press Action1");
            Assert.True(Play(session, () => frames.CurrentSuspect == guilty && !frames.DoingAnimation, 600), session.Log.ToString().Substring(logStart));

            // A clue's button opens the witness's statement; a frame's button zooms it in to read it, and a key zooms it out.
            Assert.True(Press(screen, "Content/Clues/Clue1"));
            InvestigationClueWindow clue = null;
            Assert.True(Play(session, () => (clue = Open<InvestigationClueWindow>()) != null, 600), session.Log.ToString().Substring(logStart));
            // Next turns to the next witness's own page, Previous back to the first's.
            TMPro.TextMeshProUGUI witness = clue.transform.Find("Content/WitnessName").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.StartsWith(TextDatabase.Localize(investigation.Clues.GetWitnessNameId(0)) + ",", witness.text);
            Assert.True(Press(clue, "Content/NextButton"));
            // The condition never holds, so this simply runs 30 frames for the page turn to show.
            // The false result it returns is ignored.
            session.RunUntil(() => false, 30);
            Assert.StartsWith(TextDatabase.Localize(investigation.Clues.GetWitnessNameId(1)) + ",", witness.text);
            Assert.True(Press(clue, "Content/PreviousButton"));
            session.RunUntil(() => false, 30);
            Assert.StartsWith(TextDatabase.Localize(investigation.Clues.GetWitnessNameId(0)) + ",", witness.text);
            Assert.True(Press(clue, "Content/CloseButton"));
            Assert.True(Play(session, () => clue.CompletelyClosed && screen.HasFocus, 600), session.Log.ToString().Substring(logStart));
            InvestigationFrame first = frames.CurrentPanel.GetComponentsInChildren<InvestigationFrame>().First();
            StandIn.Pointer.Click(first.gameObject);
            // The zoom starts on the click itself; no frame has to run before IsZooming is set.
            Assert.True(first.IsZooming);
            Assert.Equal(first.Description, first.transform.Find("Description").GetComponent<TMPro.TextMeshProUGUI>().text);
            // Sixty frames let the zoom settle before Submit is pressed to zoom back out.
            session.RunUntil(() => false, 60);
            Player.Program.Call("press Submit");
            Assert.True(session.RunUntil(() => !first.IsZooming, 120), session.Log.ToString().Substring(logStart));

            // A frame dragged onto the sequence, and back onto the free list; then the frames in their order complete the story and
            // the suspect is indicted.
            Transform sequence = screen.transform.Find("Content/Sequence");
            StandIn.Pointer.Drag(frames.CurrentPanel.GetComponentsInChildren<InvestigationFrame>().First(f => f.FrameId == 5).gameObject, sequence.Find("Slot1").gameObject);
            // Two frames let the drop register before the sequence is read. Frame 5 then sits in
            // the first slot, and a value of 0 after the drag back means that slot is empty.
            session.RunUntil(() => false, 2);
            Assert.Equal(5, guilty.Sequence[0]);
            // The frame is dropped on the first slot of the panel that holds no frame.
            StandIn.Pointer.Drag(sequence.Find("Slot1").GetComponentInChildren<InvestigationFrame>().gameObject, frames.CurrentPanel.GetComponentsInChildren<InvestigationFrameSlot>().First(f => f.Frame == null).gameObject);
            session.RunUntil(() => false, 2);
            Assert.Equal(0, guilty.Sequence[0]);
            DragFramesInOrder(session, screen, frames.CurrentPanel);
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
