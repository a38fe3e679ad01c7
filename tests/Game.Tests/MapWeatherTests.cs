/*
 * Starts a new game on the map on the first snow-weather day found in the NumDays days from the
 * snow starting day. It then drives the clock with SkipTo and Play. The test checks that the
 * location snow overlay is shown, that snow particles fall inside the weather's hours and stop
 * after them, and that the lamps are lit an hour and a half before night. The day-night cycle's
 * private fields are read by reflection.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Game.Tests.Screens;

namespace Game.Tests
{
    [Collection("Game")]
    public class MapWeatherTests
    {
        private readonly GameSession session;

        public MapWeatherTests(GameSession session)
        {
            this.session = session;
        }

        [Fact]
        public void OnASnowDayTheMapSnowsInTheWeathersHoursAndLightsItsLampsAtDusk()
        {
            // The first day of snowy weather once the calendar's snow has come.
            int day = Enumerable.Range(GameParametersDatabase.Instance.SnowStartingDay, GameParametersDatabase.Instance.NumDays)
                .First(d => WeatherDatabase.Instance[d].Type == WeatherTypes.Snow);
            TutorialSettings seen = NewGameOnTheMap(session, day);
            Map3DDayNightCycle cycle = Object.FindObjectOfType<Map3DDayNightCycle>();
            // The snow manager and the lighting animator are looked up only after this private
            // flag turns true.
            FieldInfo initialized = typeof(Map3DDayNightCycle).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(Play(session, () => (bool)initialized.GetValue(cycle), 600), session.Log.ToString());
            SnowManager snow = Object.FindObjectOfType<SnowManager>();
            Animator lighting = (Animator)typeof(Map3DDayNightCycle).GetField("LightingAnimator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cycle);

            // On a snow day the locations show their snow.
            Assert.True(Object.FindObjectOfType<LocationSnowOverlay>().GetComponent<UnityEngine.UI.Image>().enabled);

            // In the weather's hours it snows: the particles start to fall.
            SkipTo(Mathf.Max(WeatherDatabase.Instance[day].Start, GameManager.State.DayStartHour) + 0.5f);
            // Skipping to the later of the weather start and the day start keeps the skip inside
            // the day. For example, weather from 6 with the day starting at 8 skips to 8.5. The
            // time of day is shown if the wait fails.
            Assert.True(Play(session, () => snow.IsSnowing && snow.GetComponent<ParticleSystem>().emission.enabled, 600), GameManager.State.TimeOfDay.ToString());
            SkipTo(WeatherDatabase.Instance[day].End + 0.5f);
            Assert.True(Play(session, () => !snow.IsSnowing, 600), GameManager.State.TimeOfDay.ToString());

            // At dusk the lamps come on.
            SkipTo(GameParametersDatabase.Instance.NightStartHour - 1.5f);
            // The animator's LampIsOn bool stands for the lamps being lit.
            Assert.True(Play(session, () => lighting.GetBool(Animator.StringToHash("LampIsOn")), 600), GameManager.State.TimeOfDay.ToString());
            // The TutorialSettings returned when the game started are handed back as the game
            // returns to the main menu.
            BackToTheMainMenu(session, seen);
        }
    }
}
