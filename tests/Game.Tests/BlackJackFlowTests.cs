/*
 * Plays a full blackjack match inside the running game and checks what it changes in the game
 * state. It starts a fresh game with one available cop who is not yet the snitch set as the
 * blackjack opponent, then loads the end-of-day level and waits for the BlackJack scene. A loop
 * acting every 20th frame closes open windows, plays the player's hand or clicks on until ShiftEnd
 * comes. The asserts then check the match ended at five round wins, the cop became the snitch, and
 * the opponent id was cleared. The test then returns to the main menu and restores the tutorial
 * flag it cleared.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    /// <summary>
    /// xUnit never runs this class in parallel with other classes of the "Game" collection, so they
    /// can share one running game.
    /// </summary>
    [Collection("Game")]
    public class BlackJackFlowTests
    {
        private readonly GameSession session;

        public BlackJackFlowTests(GameSession session)
        {
            this.session = session;
        }

        /// <summary>
        /// Reads a private instance field by reflection; a wrong name makes GetField return null
        /// and the call throw, and a wrong T makes the cast throw.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void ACopPlaysBlackJackToFiveRoundWinsAndBecomesTheSnitch()
        {
            // No game state is touched until fading and loading have stopped, with 600 as the wait
            // limit.
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            // The player's tutorial flag is kept here and restored at the end; clearing it makes
            // the rules window appear, which the test later asserts.
            bool tutorialSeen = GameSettings.Current.Tutorial.BlackJackShown;
            GameSettings.Current.Tutorial.BlackJackShown = false;
            // Any game left by an earlier test is ended so NewGame starts clean.
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            // Day 1 over; a cop who is no snitch yet sits down to play.
            GameManager.NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
            // First throws if no employee is both available and not a snitch.
            Employee cop = GameManager.State.Employees.Employees.First(e => e.IsAvailable && !e.IsSnitch);
            // Marks this cop as the opponent; the test later expects it to be null again.
            GameManager.State.BlackJackCopId = cop.Id;
            GameManager.State.LoadNextEndTheDayLevel();
            Assert.True(session.RunUntil(() => SceneName == "BlackJack" && !GameLevelManager.IsLoading, 600), session.Log.ToString());

            // The player reads the rules, clicks Hit below 17 and Stand from 17, and clicks on after each round.
            BlackJackGame game = Object.FindObjectOfType<BlackJackGame>();
            // The scores are captured by the loop and keep their last values after the scene
            // changes, for the asserts and the failure message.
            int playerScore = 0, copScore = 0;
            bool tutorial = false;
            Assert.True(session.RunUntil(() =>
            {
                // Unity makes a destroyed component compare equal to null, so the scores stop
                // updating once the BlackJack scene is gone.
                if (game != null)
                {
                    playerScore = game.PlayerScore;
                    copScore = game.OpponentScore;
                }
                // Acting only every 20th frame gives windows and button animations time to react
                // between clicks.
                if (Time.frameCount % 20 == 0)
                {
                    GenericMessageWindow rules = Object.FindObjectOfType<GenericMessageWindow>();
                    EmployeeMessageWindow message = Object.FindObjectOfType<EmployeeMessageWindow>();
                    // The checks go in order: rules window, then a cop's message, then the game's
                    // buttons, then a plain click.
                    if (rules != null && rules.CompletelyOpen)
                    {
                        tutorial = true;
                        rules.Close();
                    }
                    else if (message != null && message.CompletelyOpen)
                    {
                        message.Close();
                    }
                    else if (game != null && Field<Animator>(game, "ButtonsAnimator").GetBool(Animator.StringToHash("IsVisible")) && Field<UnityEngine.UI.Button>(game, "HitButton").interactable)
                    {
                        // A hand worth 16 gets Hit; a hand worth 17 or more gets Stand.
                        StandIn.Pointer.Click(Field<BlackJackCardList>(game, "PlayerCards").CardsValue < 17 ? "Buttons/HitButton" : "Buttons/StandButton");
                    }
                    else
                    {
                        StandIn.Engine.Click(0);
                    }
                }
                // The loop stops once ShiftEnd is the scene, or fails after 20000.
                return SceneName == "ShiftEnd";
            }, 20000), $"{SceneName}, rounds won {playerScore}:{copScore}\n" + session.Log.ToString());
            Assert.True(tutorial);
            // Exactly one side reached five wins: 5:3 passes, while 4:3 or 5:5 would fail.
            Assert.Equal(5, System.Math.Max(playerScore, copScore));
            Assert.True(System.Math.Min(playerScore, copScore) < 5);
            Assert.True(cop.IsSnitch);
            Assert.Same(cop, GameManager.State.Employees.Snitch.CurrentSnitch);
            Assert.False(string.IsNullOrEmpty(GameManager.State.Employees.Snitch.AsksLootId));
            Assert.Null(GameManager.State.BlackJackCopId);

            // Back to the main menu for the tests that follow.
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            // Waits until loading and fading are over and a MainMenu exists, so the next test
            // starts from the menu.
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && Object.FindObjectOfType<MainMenu>() != null && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GameSettings.Current.Tutorial.BlackJackShown = tutorialSeen;
        }
    }
}
