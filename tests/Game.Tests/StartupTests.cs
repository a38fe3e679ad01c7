/*
 * Reads the session's start log and the live log to check game startup and the F5 key. Startup
 * must load scene 0, then exactly four asset bundles, fonts among them, before scene 1 starts
 * loading, and its startup object must be gone afterwards. F5 must log the path of a non-empty
 * screenshot file, which the test then deletes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class StartupTests
    {
        private readonly GameSession session;

        public StartupTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void StartupLoadsItsFourBundlesThenMovesToTheNextScene()
        {
            string log = session.StartLog;
            Assert.StartsWith("-- Loading scene 0: Startup", log);
            int moved = log.IndexOf("Loading scene 1: SplashScreen");
            Assert.True(moved > 0, log);
            // Splitting on the phrase gives one more piece than there are matches, so the count
            // before scene 1 is the length minus 1.
            Assert.Equal(4, log.Substring(0, moved).Split("Loaded asset bundle").Length - 1);
            Assert.Contains("Loaded asset bundle fonts", log.Substring(0, moved));
            Assert.Null(Object.FindObjectOfType<GameStartup>());
        }

        [Fact]
        public void F5SavesAScreenshotFileFromTheManagersThatLiveThroughEveryScene()
        {
            // Only log text written after this point is searched, so an earlier screenshot line
            // cannot match.
            int logStart = session.Log.ToString().Length;
            Player.Program.Call("press F5");
            const string saved = "Saved a screenshot in: ";
            Assert.True(session.RunUntil(() => session.Log.ToString().IndexOf(saved, logStart) >= 0, 60), session.Log.ToString().Substring(logStart));
            string line = session.Log.ToString().Substring(session.Log.ToString().IndexOf(saved, logStart) + saved.Length);
            // The path ends at the line break, and a trailing carriage return from a Windows line
            // ending is trimmed.
            string path = line.Substring(0, line.IndexOf('\n')).TrimEnd('\r');
            Assert.True(new System.IO.FileInfo(path).Length > 0, path);
            // The screenshot file is deleted so that repeated runs leave no files behind.
            System.IO.File.Delete(path);
        }
    }
}
