using System;
using System.IO;
using StandIn;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The game started once, as the player starts it on a fresh machine (scene 0, an empty save folder),
    /// and run until the main menu is up. The game's static state lives as long as the process, as in Unity.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        public readonly StringWriter Log = new StringWriter();
        public readonly string StartLog;

        public GameSession()
        {
            Engine.LogWriter = Log;
            // The player's own lines ("> click ...", what a line waited for in vain) go to the log too.
            Console.SetOut(Log);
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Player.SceneTable.Install();
            Engine.LoadScene(0);
            RunUntil(() => SceneManager.GetActiveScene().name == "MainMenu", 3000);
            Engine.Run(300);
            StartLog = Log.ToString();
        }

        /// <summary>Runs frames until the condition holds; false when it didn't within the limit.</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Engine.Frame();
            }
            return condition();
        }

        public void Dispose()
        {
            Engine.Reset();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameSession>
    {
    }
}
