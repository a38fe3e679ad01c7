/*
 * Saves the two volume settings and loads them again, expecting the music volume back as set and
 * the sound-effect volume of 2 back as 1, so a value above 1 does not survive the save and load.
 */
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class SettingsTests
    {
        private readonly GameSession session;

        public SettingsTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void SavedVolumesComeBackOnTheNextLoad()
        {
            GameSettings.Current.MusicVolume = 0.5f;
            GameSettings.Current.SFXVolume = 2f;
            // Starting from OtherError means the Success check fails if the save callback never
            // runs before the assert.
            StorageResults saved = StorageResults.OtherError;
            GameSettings.Current.Save(result => saved = result);
            Assert.Equal(StorageResults.Success, saved);

            bool loaded = false;
            // Loading finishes later, so the session is run for at most 600 steps until the
            // callback has set the flag.
            GameSettings.Load(() => loaded = true);
            Assert.True(session.RunUntil(() => loaded, 600));
            Assert.Equal(0.5f, GameSettings.Current.MusicVolume);
            Assert.Equal(1f, GameSettings.Current.SFXVolume);
        }
    }
}
