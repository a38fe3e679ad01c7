using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartupLoadsItsFourBundlesThenMovesToTheNextScene()
        {
            using (GameRun run = new GameRun())
            {
                Assert.Equal("Startup", SceneManager.GetActiveScene().name);
                Assert.NotNull(Object.FindObjectOfType<GameStartup>());

                run.Frames(300);

                string log = run.Log.ToString();
                int moved = log.IndexOf("Loading scene 1: SplashScreen");
                Assert.True(moved > 0, log);
                Assert.Equal(4, log.Substring(0, moved).Split("Loaded asset bundle").Length - 1);
                Assert.Contains("Loaded asset bundle fonts", log.Substring(0, moved));
                Assert.Null(Object.FindObjectOfType<GameStartup>());
            }
        }
    }
}
