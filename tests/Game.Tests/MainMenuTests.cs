using System.IO;
using UnityEngine;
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

            // Other tests may have saved or left the menu: back to it with no save, as on a fresh machine.
            File.Delete(Path.Combine(Application.persistentDataPath, "Save.xml"));
            MainMenu old = Object.FindObjectOfType<MainMenu>();
            GameLevelManager.LoadLevel("MainMenu");
            MainMenu menu = null;
            Assert.True(session.RunUntil(() => (menu = Object.FindObjectOfType<MainMenu>()) != null && menu != old
                && !menu.transform.Find("ContinueButton").gameObject.activeSelf, 1800));
            Assert.False(menu.transform.Find("LoadButton").gameObject.activeSelf);
        }
    }
}
