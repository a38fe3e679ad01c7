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

        /// <summary>A new game on that day, at that level, once the screen the player is on has faded in.</summary>
        private void NewGameAt(int day, string level)
        {
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            GameManager.GameOver();
            GameManager.NewGame();
            GameManager.InitializeNewDay(day);
            bool loaded = false;
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> onLoaded = (scene, mode) => loaded = true;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += onLoaded;
            GameLevelManager.LoadLevel(level);
            Assert.True(session.RunUntil(() => loaded, 600), session.Log.ToString());
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onLoaded;
        }

        /// <summary>The morning of that day from the day counter on, as the player plays it (Submit at the counter and at each
        /// "press to continue", answer at each window), until done.</summary>
        private bool PlayMorning(int day, System.Func<bool> done, System.Action answer = null)
        {
            NewGameAt(day - 1, "DayStart");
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

        [Fact]
        public void OnDayThirtyTwoTheOldMapIsDispatchedTheSpiritsGamePlayedAndDayThirtyThreeStarts()
        {
            NewGameAt(32, "MapOld");
            bool spirits = false;
            Assert.True(Screens.Play(session, () => (spirits |= SpiritsGame.IsVisible) && Screens.SceneName == "DayStart" && GameManager.State.Day == 33, 30000, () =>
            {
                // The call comes in; its window takes a card for each slot, and Send lights up once all are filled.
                OldDispatchWindow window = OldDispatchWindow.Instance;
                if (window != null && !window.IsOpen && !window.Sent && Object.FindObjectOfType<OldMapCallListItem>() != null)
                {
                    Player.Program.Call("OldMapManager.OnCallItemClick");
                }
                else if (window != null && window.CompletelyOpen && window.transform.Find("Content/Send").GetComponent<UnityEngine.UI.Button>().interactable)
                {
                    Player.Program.Call("OldDispatchWindow.Send");
                }
                else if (window != null && window.CompletelyOpen)
                {
                    foreach (OldResourceCard card in OldMapCardList.Instance.Cards.Where(c => !c.IsOnCardSlot).ToArray())
                    {
                        card.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                    }
                }
            }), session.Log.ToString());
        }
    }
}
