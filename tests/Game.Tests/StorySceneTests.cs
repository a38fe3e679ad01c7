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
        }

        [Fact]
        public void EmmaAnswersEachQuestionThenTheInterrogationCallsBack()
        {
            bool finished = false;
            int answered = 0;
            EmmaInterrogation.Show(() => finished = true);

            Assert.True(session.RunUntil(() =>
            {
                EmmaAnswerButton answer = Object.FindObjectsOfType<EmmaAnswerButton>().FirstOrDefault(a => a.IsInteractable);
                if (answer != null && Object.FindObjectsOfType<EmmaAnswerButton>().Count(a => a.IsInteractable) == 2)
                {
                    answer.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                    answered++;
                }
                else if (Time.frameCount % 30 == 0)
                {
                    Player.Program.Call("press Submit");
                }
                return finished;
            }, 20000), session.Log.ToString());
            Assert.Equal(2, answered);
        }

        [Fact]
        public void TheComputerScenePlaysToItsEndAndCallsBack()
        {
            bool finished = false;
            ComputerScene.Show(() => finished = true);

            Assert.True(session.RunUntil(() => finished, 5000), session.Log.ToString());
        }
    }
}
