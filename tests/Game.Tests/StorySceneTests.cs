/*
 * These tests play story scenes and story-driven mornings through a shared GameSession, running
 * the game until a condition holds. Some tests show scenes directly; the others start a fresh game
 * through NewGameAt, and PlayMorning hands a per-frame callback to Screens.Play, which also
 * answers windows and presses Submit. Each test reads the session log only from its own starting
 * offset, so a "Could not load story scene" line from an earlier test does not fail a later one.
 * NewGameAt waits for any fade or level load to end before it ends the current game.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StorySceneTests
    {
        private readonly GameSession session;

        public StorySceneTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void StoryScenesGivenByIdPlayToTheirEndAndCallBack()
        {
            bool finished = false;
            // The second scene is started only from the first scene's completion callback, so
            // finished becomes true only after both scenes have played.
            StorySceneVideoPlayer.Show("S01", () => StorySceneObjectPlayer.Show("S02", () => finished = true));

            Assert.True(session.RunUntil(() => finished, 20000), session.Log.ToString());
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString());
            ScreenFade.FadeIn();
        }

        [Fact]
        public void AfterTheColdOpenThePrologueWithTheLetterPlaysToDayZero()
        {
            // The day start after the cold open's mission: the story scenes, the tie's interrogation, the letter and its ten
            // questions, then day zero on the map.
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            // The log length at this point marks where this test's output begins, for the check at
            // the end.
            int logStart = session.Log.ToString().Length;
            GameManager.InitializeColdOpen();
            DayStartScreen.AfterColdOpen = true;
            GameLevelManager.LoadLevel("DayStart");
            int answered = 0;
            // Each frame takes at most one click, in priority order: a continue button waiting for
            // input, then the top letter answer once its text is filled in, then any interactable
            // interrogation question.
            Assert.True(Screens.Play(session, () => Screens.SceneName == "Map" && GameManager.DayStarted, 40000, () =>
            {
                LetterAnswer top = Object.FindObjectsOfType<LetterAnswer>().FirstOrDefault(a => a.Interactable && a.name == "TopAnswer");
                LetterContinueButton next = Object.FindObjectOfType<LetterContinueButton>();
                GangInterrogationButton question = Object.FindObjectsOfType<GangInterrogationButton>().FirstOrDefault(q => q.IsInteractable);
                if (next != null && next.WaitingForInput)
                {
                    StandIn.Pointer.Click(next.gameObject);
                }
                else if (top != null && top.GetComponentInChildren<TMPro.TextMeshProUGUI>().text.Length > 0)
                {
                    StandIn.Pointer.Click(top.gameObject);
                    // Only clicks on the top answer are counted, so the total matches the number
                    // of letter questions.
                    answered++;
                }
                else if (question != null)
                {
                    StandIn.Pointer.Click(question.gameObject);
                }
                Screens.Answer();
                Player.Program.Call("press Submit");
            }), session.Log.ToString());
            Assert.Equal(10, answered);
            Assert.Equal(0, GameManager.State.Day);
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString().Substring(logStart));
        }

        /// <summary>A new game on that day, at that level, once the screen the player is on has faded in.</summary>
        private void NewGameAt(int day, string level)
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            // Ending the current game before NewGame starts the new state from nothing.
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(day);
            bool loaded = false;
            // The handler is subscribed before LoadLevel so the load cannot be missed, and removed
            // afterwards so it does not stay on the static event.
            UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded = true;
            SceneManager.sceneLoaded += onLoaded;
            GameLevelManager.LoadLevel(level);
            Assert.True(session.RunUntil(() => loaded, 600), session.Log.ToString());
            SceneManager.sceneLoaded -= onLoaded;
        }

        /// <summary>The morning of that day from the day counter on, as the player plays it (Submit at the counter and at each
        /// "press to continue", answer at each window), until done.</summary>
        private bool PlayMorning(int day, System.Func<bool> done, System.Action answer = null)
        {
            int logStart = session.Log.ToString().Length;
            // The new game is set one day earlier, because the check that follows expects the
            // state to be on the given day once DayStart has loaded: PlayMorning(5) passes 4 and
            // then asserts day 5.
            NewGameAt(day - 1, "DayStart");
            Assert.Equal(day, GameManager.State.Day);
            bool played = Screens.Play(session, done, 30000, () =>
            {
                // The test's own answer runs before the generic window answering and Submit, so
                // its clicks land first in each frame.
                answer?.Invoke();
                Screens.Answer();
                Player.Program.Call("press Submit");
            });
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString().Substring(logStart));
            return played;
        }

        [Fact]
        public void OnDayFiveEmmaAnswersEachQuestionThenTheShiftStarts()
        {
            int answered = 0;
            Assert.True(PlayMorning(5, () => Screens.Open<ShiftInventoryScreen>() != null, () =>
            {
                EmmaAnswerButton[] answers = Object.FindObjectsOfType<EmmaAnswerButton>().Where(a => a.IsInteractable).ToArray();
                // The first answer is clicked only when exactly two answers are interactable, so
                // frames with no question showing are skipped.
                if (answers.Length == 2)
                {
                    StandIn.Pointer.Click(answers[0].gameObject);
                    answered++;
                }
            }), session.Log.ToString());
            Assert.Equal(2, answered);
        }

        [Fact]
        public void OnDayTenTheComputerSceneAndItsStoryScenesPlayThenTheShiftStarts()
        {
            bool computer = false;
            // The |= records that the computer scene was visible at some point; it may already be
            // hidden by the time the shift inventory screen opens.
            Assert.True(PlayMorning(10, () => (computer |= ComputerScene.IsVisible) && Screens.Open<ShiftInventoryScreen>() != null), session.Log.ToString());
            Assert.True(computer);
        }

        [Fact]
        public void OnDayFortyTheCreditsEndAtTheMainMenu()
        {
            bool credits = false;
            Assert.True(PlayMorning(40, () => Screens.SceneName == "MainMenu", () => credits |= Object.FindObjectOfType<Credits>() != null), session.Log.ToString());
            Assert.True(credits);
            // A null state after the main menu has loaded shows that the credits ended the game.
            Assert.Null(GameManager.State);
        }

        [Fact]
        public void OnDayThirtyTwoTheOldMapIsDispatchedTheSpiritsGamePlayedAndDayThirtyThreeStarts()
        {
            // Day 32 ends: tomorrow's shift window's end of the day leads to the old map.
            int logStart = session.Log.ToString().Length;
            NewGameAt(32, "ShiftEnd");
            // The window must also be the topmost one before EndDay is called, not merely open.
            Assert.True(Screens.Play(session, () => Screens.Open<TomorrowShiftSelectWindow>() != null && WindowManager.TopMostWindow is TomorrowShiftSelectWindow, 6000), session.Log.ToString());
            Player.Program.Call("TomorrowShiftSelectWindow.EndDay");
            bool spirits = false, takenBack = false, listedOnce = false;
            // As on day ten, spirits keeps a true value once the spirits game has been seen; the
            // run ends only on DayStart with the day moved on to 33.
            Assert.True(Screens.Play(session, () => (spirits |= SpiritsGame.IsVisible) && Screens.SceneName == "DayStart" && GameManager.State.Day == 33, 30000, () =>
            {
                // The call comes in; its window takes a card for each slot, and Send lights up once all are filled.
                OldDispatchWindow window = Screens.SceneName == "MapOld" ? OldDispatchWindow.Instance : null;
                // send is null when there is no window, and it is used only in branches that first
                // check the window.
                UnityEngine.UI.Button send = window?.transform.Find("Content/Send").GetComponent<UnityEngine.UI.Button>();
                // The pin is clicked only while the window is neither open nor sent; once the
                // window is fully open, Send is clicked if it is enabled, and otherwise cards are
                // placed.
                if (window != null && !window.IsOpen && !window.Sent && Object.FindObjectOfType<OldMapPin>() != null)
                {
                    StandIn.Pointer.Click(Object.FindObjectOfType<OldMapPin>().gameObject);
                }
                else if (window != null && window.CompletelyOpen && send.interactable)
                {
                    StandIn.Pointer.Click(send.gameObject);
                }
                else if (window != null && window.CompletelyOpen)
                {
                    // takenBack makes the slot-and-return check run on the first filling frame
                    // only.
                    if (!takenBack)
                    {
                        // A card clicked into its slot and clicked again goes back to the list, where it is listed once.
                        OldResourceCard first = OldMapCardList.Instance.Cards[0];
                        StandIn.Pointer.Click(first.gameObject);
                        StandIn.Pointer.Click(first.gameObject);
                        takenBack = true;
                        // Both parts must hold: the card has left its slot, and it appears exactly
                        // once in the list.
                        listedOnce = !first.IsOnCardSlot && OldMapCardList.Instance.Cards.Count(c => c == first) == 1;
                    }
                    // The matching cards are copied first, so the loop does not read the list
                    // while clicks move cards into slots.
                    foreach (OldResourceCard card in OldMapCardList.Instance.Cards.Where(c => !c.IsOnCardSlot).ToArray())
                    {
                        StandIn.Pointer.Click(card.gameObject);
                    }
                }
            }), session.Log.ToString());
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString().Substring(logStart));
            // listedOnce stays false if the window never reached the filling branch.
            Assert.True(listedOnce);
        }
    }
}
