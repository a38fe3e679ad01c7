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

        /// <summary>The pause menu's question, answered: its Yes button calls OnYes, its No button closes it.</summary>
        private void Reply(string question, bool yes)
        {
            Player.Program.Call("PauseMenu." + question);
            ConfirmationWindowNonSingleton confirmation = null;
            Assert.True(session.RunUntil(() => (confirmation = Open<ConfirmationWindowNonSingleton>()) != null, 600), session.Log.ToString());
            Player.Program.Call(yes ? "ConfirmationWindowNonSingleton.OnYes" : "ConfirmationWindowNonSingleton.Close");
            Assert.True(session.RunUntil(() => !confirmation.IsOpen, 600), session.Log.ToString());
        }

        [Fact]
        public void ThePauseMenuAsksBeforeQuittingAndGoingToTheMainMenu()
        {
            PauseOnTheMap(session);

            // No keeps the game paused on the map.
            Reply("GoToMainMenu", false);
            session.RunUntil(() => false, 60);
            Assert.Equal("Map", SceneName);
            Assert.Equal(0, Time.timeScale);

            // Other tests may have asked the player to quit already.
            typeof(Engine).GetProperty("QuitRequested").SetValue(null, false);
            Reply("QuitGame", true);
            Assert.True(Engine.QuitRequested);

            Reply("GoToMainMenu", true);
            Assert.True(MainMenuShown(session, null), session.Log.ToString());
            Assert.Equal(1, Time.timeScale);
            Assert.False(PauseMenu.IsVisible);
            Assert.Null(GameManager.State);
        }
    }
}
