/*
 * Checks the save round trip and the handling of an unreadable save. The first test saves a
 * started day with extra money and loads it back from the finished days. The second test
 * overwrites Save.xml with text that cannot be read. It then checks that loading reports an error
 * and that the main menu's Retry and Continue options each behave as described.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Game")]
    public class SaveTests
    {
        private readonly GameSession session;

        public SaveTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void AFinishedDayIsSavedAndLoadedBack()
        {
            GameManager.NewGame();
            GameManager.InitializeNewDay();
            GameManager.StartTheDay();
            GameManager.State.Jack.EarnMoney(123);
            int money = GameManager.State.Jack.Money;

            // Starts as OtherError, so a callback that never runs fails the assertion.
            StorageResults saved = StorageResults.OtherError;
            GameManager.SaveGame(false, false, result => saved = result);
            Assert.True(saved == StorageResults.Success, session.Log.ToString());

            StorageResults loaded = StorageResults.OtherError;
            GameManager.TryLoadingProgress(result => loaded = result);
            Assert.Equal(StorageResults.Success, loaded);
            Assert.True(GameManager.CanLoadDays);
            // The last finished day is the one just saved; it must be day 1 and hold the money
            // after earning 123.
            GameState day = GameManager.GameSave.FinishedDays[GameManager.GameSave.FinishedDays.Count - 1];
            Assert.Equal(1, day.Day);
            Assert.Equal(money, day.Jack.Money);
        }

        [Fact]
        public void ADamagedSaveLoadsAsNoSave()
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "Save.xml"), "not a save");

            // Starts as Success, so the assertion proves the callback ran and reported the error.
            StorageResults loaded = StorageResults.Success;
            GameManager.TryLoadingProgress(result => loaded = result);

            Assert.Equal(StorageResults.OtherError, loaded);
            Assert.False(GameManager.CanContinueGame);
            Assert.Contains("Error deserializing save file", session.Log.ToString());

            // The main menu reads it and asks: Retry reads it again and asks anew, Continue goes on without it.
            Assert.True(session.RunUntil(() => !ScreenFade.IsFading && !GameLevelManager.IsLoading, 600));
            // Counts the read errors logged so far. Loading the menu reads the save once and Retry
            // reads it again, so exactly two more are expected.
            int reads = Regex.Matches(session.Log.ToString(), "Error deserializing save file").Count;
            GameLevelManager.LoadLevel("MainMenu");
            Assert.True(Screens.PlayLines("click Option1Button", "click Option2Button"), session.Log.ToString());
            Assert.True(Screens.MainMenuShown(session, null), session.Log.ToString());
            Assert.Equal(reads + 2, Regex.Matches(session.Log.ToString(), "Error deserializing save file").Count);
            Assert.True(GameStorageManager.SaveFileWasCorrupted);
            // After Continue, the full-screen message must be gone.
            Assert.False(ScreenFade.FullscreenMessageVisible);
        }
    }
}
