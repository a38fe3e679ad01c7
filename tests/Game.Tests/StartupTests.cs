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
                Assert.Equal(4, log.Split("Loaded asset bundle").Length - 1);
                Assert.Contains("Loaded asset bundle fonts", log);
                Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
                Assert.Null(Object.FindObjectOfType<GameStartup>());
            }
        }
    }
}
