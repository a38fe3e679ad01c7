using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class MainMenuTests
    {
        private readonly GameSession session;

        public MainMenuTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void OnAFreshMachineTheMainMenuHidesContinueAndLoad()
        {
            Assert.Contains("Loading scene 2: MainMenu", session.StartLog);
            Assert.DoesNotContain("[Exception]", session.StartLog);

            // Other tests may have saved or left the menu: the splash, then the menu, with no save, as on a fresh machine.
            File.Delete(Path.Combine(Application.persistentDataPath, "Save.xml"));
            MainMenu old = Object.FindObjectOfType<MainMenu>();
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            SceneManager.LoadScene("SplashScreen");

            // A new user's first line clicks New game: it waits for the menu's fade-in, which comes a moment after the menu.
            Assert.True(Screens.PlayLines("click NewGameButton"), session.Log.ToString());
            MainMenu menu = Object.FindObjectOfType<MainMenu>();
            Assert.True(menu != old && !menu.transform.Find("ContinueButton").gameObject.activeSelf);
            Assert.False(menu.transform.Find("LoadButton").gameObject.activeSelf);
            Assert.True(session.RunUntil(() => Screens.SceneName == "ColdOpen" && !GameLevelManager.IsLoading, 1800), session.Log.ToString());
            Screens.ToTheMainMenu(session);
        }
    }
}
