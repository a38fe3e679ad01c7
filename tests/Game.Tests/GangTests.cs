using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class GangTests
    {
        private readonly GameSession session;

        public GangTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void TheColdOpensTieIsInterrogatedThenThePrologueGoesOn()
        {
            // After the cold open's mission the day start plays the prologue: its story scenes, then the tie's interrogation.
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            int logStart = session.Log.ToString().Length;
            GameManager.InitializeColdOpen();
            DayStartScreen.AfterColdOpen = true;
            GameLevelManager.LoadLevel("DayStart");
            Assert.True(session.RunUntil(() => SceneName == "DayStart" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1800), session.Log.ToString());
            GangInterrogationScreen screen = null;
            Assert.True(session.RunUntil(() =>
            {
                if (Time.frameCount % 30 == 0)
                {
                    Player.Program.Call("press Submit");
                }
                return (screen = Open<GangInterrogationScreen>()) != null;
            }, 60000), session.Log.ToString().Substring(logStart));

            // Each pack's questions come up as buttons; the player picks one and reads the answer.
            for (int pack = 1; pack <= 2; pack++)
            {
                GangInterrogationButton[] questions = null;
                Assert.True(session.RunUntil(() => (questions = screen.GetComponentsInChildren<GangInterrogationButton>()).Length == 3, 600), session.Log.ToString().Substring(logStart));
                TMPro.TextMeshProUGUI answer = screen.transform.Find("Content/Answer/Text").GetComponent<TMPro.TextMeshProUGUI>();
                string before = answer.text;
                questions[0].GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Assert.True(session.RunUntil(() => answer.text != before, 600));
                // A key press goes on to the next questions.
                Assert.True(session.RunUntil(() =>
                {
                    if (Time.frameCount % 30 == 0)
                    {
                        Player.Program.Call("press Submit");
                    }
                    return screen.GetComponentsInChildren<GangInterrogationButton>().Length == 0;
                }, 600), session.Log.ToString().Substring(logStart));
            }
            // The tie is led away and the prologue goes on with its next scenes, up to the letter (issue 15 plays the letter on).
            Assert.True(session.RunUntil(() => GenericStoryScene<LetterToChildren>.IsVisible, 6000), session.Log.ToString().Substring(logStart));
            Assert.True(screen.CompletelyClosed);
            string log = session.Log.ToString().Substring(logStart);
            Assert.DoesNotContain("[Exception]", log.Substring(0, log.IndexOf("lettertochildren")));

            // The next test starts from the main menu.
            GameLevelManager.LoadLevel("MainMenu");
            Assert.True(session.RunUntil(() => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading, 1800), session.Log.ToString().Substring(logStart));
        }
    }
}
