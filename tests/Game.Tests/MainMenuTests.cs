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
            MainMenu menu = Object.FindObjectOfType<MainMenu>();
            Assert.NotNull(menu);
            Assert.False(menu.transform.Find("ContinueButton").gameObject.activeSelf);
            Assert.False(menu.transform.Find("LoadButton").gameObject.activeSelf);
        }
    }
}
