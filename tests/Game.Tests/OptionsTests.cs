using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class OptionsTests
    {
        private readonly GameSession session;

        public OptionsTests(GameSession session)
        {
            this.session = session;
        }

        /// <summary>A click on the panel's page button (Next or Previous), then on the row's previous arrow and on Apply: the row's new index.</summary>
        private int StepBack(BaseWindow window, string page, string row)
        {
            Assert.True(StandIn.Pointer.Click("Panel/" + page));
            OptionsList list = window.transform.Find("Content/Panel/" + row).GetComponent<OptionsList>();
            Assert.True(session.RunUntil(() => list.GetComponentInParent<OptionsGroup>().IsActive, 60));
            int index = (list.CurrentIndex + list.Count - 1) % list.Count;
            Assert.True(StandIn.Pointer.Click("Panel/" + row + "/Previous"));
            Assert.True(StandIn.Pointer.Click("Panel/Apply"));
            return index;
        }

        /// <summary>The settings as the next start reads them from Settings.xml.</summary>
        private void NextStart()
        {
            bool loaded = false;
            GameSettings.Load(() => loaded = true);
            Assert.True(session.RunUntil(() => loaded, 600));
        }

        [Fact]
        public void OptionsChangedInTheMainMenuAreAppliedAndReadBackOnTheNextStart()
        {
            ToTheMainMenu(session);
            Player.Program.Call("MainMenu.ShowOptions");
            OptionsMenu menu = null;
            Assert.True(session.RunUntil(() => (menu = Open<OptionsMenu>()) != null, 600), session.Log.ToString());
            session.RunUntil(() => false, 30);
            // Each language in the list is named in its own words.
            OptionsList languages = menu.transform.Find("Content/Panel/General/Language").GetComponent<OptionsList>();
            var names = (List<OptionsListItem>)typeof(OptionsList).GetField("items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(languages);
            Assert.Equal(new[] { "English", "Deutsch", "Français" }, names.Select(n => n.Text));

            // The first page: vibration switched over by its arrow and applied.
            bool vibration = GameSettings.Current.Vibration;
            Assert.True(StandIn.Pointer.Click("Vibration/Next"));
            Assert.True(StandIn.Pointer.Click("Panel/Apply"));
            Assert.Equal(!vibration, InputManager.VibrationEnabled);

            // Back one page to the graphics: effects quality one step down, applied to the shadows.
            int quality = StepBack(menu, "Previous", "Graphics/EffectsQuality");
            Assert.Equal(new[] { ShadowResolution.Low, ShadowResolution.Medium, ShadowResolution.High }[quality], QualitySettings.shadowResolution);

            Assert.True(StandIn.Pointer.Click("Panel/Back"));
            Assert.True(session.RunUntil(() => !OptionsMenu.AnyIsOpen, 600), session.Log.ToString());
            NextStart();
            Assert.Equal(!vibration, GameSettings.Current.Vibration);
            Assert.Equal(quality, GameSettings.Current.FXQuality);
        }

        [Fact]
        public void OptionsChangedInThePauseMenuReachTheMixerAndAreReadBackOnTheNextStart()
        {
            PauseOnTheMap(session);
            Assert.Equal(0, Time.timeScale);
            Assert.True(StandIn.Pointer.Click("Content/Options"));
            OptionsInPauseMenu options = null;
            Assert.True(session.RunUntil(() => (options = Open<OptionsInPauseMenu>()) != null, 600), session.Log.ToString());
            session.RunUntil(() => false, 30);

            // The next page: music one step down, applied to the mixer the music plays through.
            int volume = StepBack(options, "Next", "Audio/MusicVolume");
            AudioMixer mixer = MusicManager.Instance.MusicChannel.audioMixer;
            var mixed = (Dictionary<string, float>)typeof(AudioMixer).GetField("parameters", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mixer);
            Assert.Equal(volume == 0 ? -80f : 20f * Mathf.Log10(volume / 10f), mixed["MusicVolume"], 3);

            // Back to the menu, then resume: time runs again.
            Assert.True(StandIn.Pointer.Click("Panel/Back"));
            Assert.True(session.RunUntil(() => Open<PauseMenu>() != null, 600), session.Log.ToString());
            Assert.True(StandIn.Pointer.Click("Content/Resume"));
            Assert.True(session.RunUntil(() => !PauseMenu.IsVisible && !PauseMenu.AnyIsOpen, 600), session.Log.ToString());
            Assert.Equal(1, Time.timeScale);

            NextStart();
            Assert.Equal(volume / 10f, GameSettings.Current.MusicVolume);
        }
    }
}
