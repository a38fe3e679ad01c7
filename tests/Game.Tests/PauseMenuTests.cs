using StandIn;
using UnityEngine;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class PauseMenuTests
    {
        private readonly GameSession session;

        public PauseMenuTests(GameSession session)
        {
            this.session = session;
        }

        /// <summary>The pause menu's button clicked, and its question answered by a click on Yes or No.</summary>
        private void Reply(string button, bool yes)
        {
            Assert.True(PlayLines("click Menu/Content/" + button), session.Log.ToString());
            ConfirmationWindowNonSingleton confirmation = null;
            Assert.True(session.RunUntil(() => (confirmation = Open<ConfirmationWindowNonSingleton>()) != null, 600), session.Log.ToString());
            Assert.True(PlayLines(yes ? "click Confirmation/Content/Yes" : "click Confirmation/Content/No"), session.Log.ToString());
            Assert.True(session.RunUntil(() => !confirmation.IsOpen, 600), session.Log.ToString());
        }

        [Fact]
        public void ThePauseMenuAsksBeforeQuittingAndGoingToTheMainMenu()
        {
            PauseOnTheMap(session);

            // No keeps the game paused on the map.
            Reply("MainMenu", false);
            session.RunUntil(() => false, 60);
            Assert.Equal("Map", SceneName);
            Assert.Equal(0, Time.timeScale);

            // Other tests may have asked the player to quit already.
            typeof(Engine).GetProperty("QuitRequested").SetValue(null, false);
            Reply("Quit", true);
            Assert.True(Engine.QuitRequested);

            Reply("MainMenu", true);
            Assert.True(MainMenuShown(session, null), session.Log.ToString());
            Assert.Equal(1, Time.timeScale);
            Assert.False(PauseMenu.IsVisible);
            Assert.Null(GameManager.State);

            // Back from a game again, the player types New game at once: the line waits for the menu to have faded in, and the
            // new game's cold open loads.
            PauseOnTheMap(session);
            Reply("MainMenu", true);
            Assert.True(PlayLines("MainMenu.NewGame"), session.Log.ToString());
            Assert.True(session.RunUntil(() => SceneName == "ColdOpen" && !GameLevelManager.IsLoading, 1800), session.Log.ToString());
            ToTheMainMenu(session);
        }
    }
}
