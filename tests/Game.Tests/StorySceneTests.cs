using System.Linq;
using UnityEngine;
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
            StorySceneVideoPlayer.Show("S01", () => StorySceneObjectPlayer.Show("S02", () => finished = true));

            Assert.True(session.RunUntil(() => finished, 20000), session.Log.ToString());
            Assert.DoesNotContain("Could not load story scene", session.Log.ToString());
            ScreenFade.FadeIn();
        }

        [Fact]
        public void TheLetterIsReadAndItsTenQuestionsAnsweredThenItCallsBack()
        {
            bool finished = false;
            int answered = 0;
            LetterToChildren.Show(() => finished = true);

            Assert.True(session.RunUntil(() =>
            {
                LetterContinueButton next = Object.FindObjectOfType<LetterContinueButton>();
                LetterAnswer top = Object.FindObjectsOfType<LetterAnswer>().FirstOrDefault(a => a.Interactable && a.name == "TopAnswer");
                if (next != null && next.WaitingForInput)
                {
                    Player.Program.Call("LetterContinueButton.ButtonClick");
                }
                else if (top != null && top.GetComponentInChildren<TMPro.TextMeshProUGUI>().text.Length > 0)
                {
                    Player.Program.Call("LetterQuestionSequence.OnTopAnswerSelected");
                    answered++;
                }
                return finished;
            }, 20000), session.Log.ToString());
            Assert.Equal(10, answered);
            ScreenFade.FadeIn();
        }

        /// <summary>The morning of that day from the day counter on, as the player plays it (Submit at the counter and at each
        /// "press to continue", answer at each window), until done.</summary>
        private bool PlayMorning(int day, System.Func<bool> done, System.Action answer = null)
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(day - 1);
            GameLevelManager.LoadLevel("DayStart");
            Assert.True(session.RunUntil(() => Screens.SceneName == "DayStart" && Object.FindObjectOfType<DayStartScreen>() != null, 600), session.Log.ToString());
            Assert.Equal(day, GameManager.State.Day);
            return Screens.Play(session, done, 30000, () =>
            {
                answer?.Invoke();
                Screens.Answer();
                Player.Program.Call("press Submit");
            });
        }

        [Fact]
        public void OnDayFiveEmmaAnswersEachQuestionThenTheShiftStarts()
        {
            int answered = 0;
            Assert.True(PlayMorning(5, () => Screens.Open<ShiftInventoryScreen>() != null, () =>
            {
                EmmaAnswerButton[] answers = Object.FindObjectsOfType<EmmaAnswerButton>().Where(a => a.IsInteractable).ToArray();
                if (answers.Length == 2)
                {
                    answers[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                    answered++;
                }
            }), session.Log.ToString());
            Assert.Equal(2, answered);
        }

        [Fact]
        public void OnDayTenTheComputerSceneAndItsStoryScenesPlayThenTheShiftStarts()
        {
            bool computer = false;
            Assert.True(PlayMorning(10, () => (computer |= ComputerScene.IsVisible) && Screens.Open<ShiftInventoryScreen>() != null), session.Log.ToString());
            Assert.True(computer);
        }

        [Fact]
        public void OnDayFortyTheCreditsEndAtTheMainMenu()
        {
            bool credits = false;
            Assert.True(PlayMorning(40, () => Screens.SceneName == "MainMenu", () => credits |= Object.FindObjectOfType<Credits>() != null), session.Log.ToString());
            Assert.True(credits);
            Assert.Null(GameManager.State);
        }
    }
}
