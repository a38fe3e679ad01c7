using System;
using System.IO;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game as the player does, on a fresh machine: scene 0, a new data folder, the log captured.</summary>
    public sealed class GameRun : IDisposable
    {
        public readonly StringWriter Log = new StringWriter();

        public GameRun()
        {
            Engine.Reset();
            Engine.LogWriter = Log;
            Engine.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Player.SceneTable.Install();
            Engine.LoadScene(0);
        }

        public void Frames(int count)
        {
            Engine.Run(count);
        }

        public void Dispose()
        {
            Engine.Reset();
        }
    }
}
