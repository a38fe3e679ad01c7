using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class RadioTests
    {
        private readonly GameSession session;

        public RadioTests(GameSession session)
        {
            this.session = session;
        }

        private static T Field<T>(string name)
        {
            return (T)typeof(MusicManager).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MusicManager.Instance);
        }

        /// <summary>A new game's radio day: the radio room tunes in, then the map comes with the day's playlist.</summary>
        private void StartRadioDay()
        {
            Assert.True(session.RunUntil(Settled, 1800), session.Log.ToString());
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            GameManager.InitializeNewDay(2);
            GameLevelManager.LoadMusicRoom();
            Assert.True(Play(session, () => SceneName == "Map" && GameManager.DayStarted && Field<List<RadioData>>("todayMusic") != null, 3000), session.Log.ToString());
        }

        /// <summary>The player opens the pause menu and leaves for the main menu.</summary>
        private void LeaveThroughThePauseMenu()
        {
            Assert.True(Play(session, () =>
            {
                if (Open<PauseMenu>() == null && Time.frameCount % 20 == 0)
                {
                    Player.Program.Call("press Cancel");
                }
                return Open<PauseMenu>() != null;
            }, 600), session.Log.ToString());
            Player.Program.Call("PauseMenu.GoToMainMenu");
            Assert.True(session.RunUntil(() => Open<ConfirmationWindowNonSingleton>() != null, 300), session.Log.ToString());
            Player.Program.Call("ConfirmationWindowNonSingleton.OnYes");
            // The main menu reads the save (a damaged one brings a message the player answers).
            Assert.True(Play(session, () => SceneName == "MainMenu" && !GameLevelManager.IsLoading && !ScreenFade.IsFading && !WindowManager.AnyWindowOpen, 1800), session.Log.ToString());
        }

        [Fact]
        public void ARadioDayAfterTheGameEndedFromThePauseMenuPlaysItsWholePlaylist()
        {
            TutorialSettings seen = SeeTutorialsOnACopy();
            StartRadioDay();
            // While the radio tunes to its next track, the player leaves for the main menu through the pause menu.
            Assert.True(Play(session, () => Field<bool>("playingNextTrack"), 1200), session.Log.ToString());
            LeaveThroughThePauseMenu();
            // Longer than the radio's longest tuning.
            int logStart = session.Log.ToString().Length;
            session.RunUntil(() => false, 700);

            // The next radio day plays every track of its playlist.
            StartRadioDay();
            Assert.True(Play(session, () => Field<List<RadioData>>("todayMusic").Count == 0 && !Field<bool>("playingNextTrack") && MusicManager.Instance.IsPlaying, 3600),
                Field<List<RadioData>>("todayMusic").Count + " " + Field<bool>("playingNextTrack") + session.Log.ToString().Substring(logStart));
            Assert.DoesNotContain("[Exception]", session.Log.ToString().Substring(logStart));
            LeaveThroughThePauseMenu();
            GameSettings.Current.Tutorial = seen;
        }
    }
}
