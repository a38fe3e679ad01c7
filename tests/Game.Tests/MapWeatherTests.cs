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

        /// <summary>The day's clock moves on to that hour of the 24 hour clock.</summary>
        private static void MoveClockTo(float hour)
        {
            float hours = GameUtilities.DataTimeToGameTime(hour) - GameManager.State.HoursPassed;
            GameManager.State.UpdateDay(hours / GameManager.State.DayLengthInHours * GameManager.State.ActualDayLengthInSeconds);
        }

        [Fact]
        public void OnASnowDayTheMapSnowsInTheWeathersHoursAndLightsItsLampsAtDusk()
        {
            Assert.True(session.RunUntil(() => !GameLevelManager.IsLoading && !ScreenFade.IsFading, 600), session.Log.ToString());
            // The tutorials the player follows here are seen on a copy: the tests that follow see them as they were.
            TutorialSettings seen = GameSettings.Current.Tutorial;
            GameSettings.Current.Tutorial = (TutorialSettings)typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(seen, null);
            if (GameManager.State != null)
            {
                GameManager.GameOver();
            }
            GameManager.NewGame();
            // The first day of snowy weather, with snow on from that day as the calendar has it.
            GameParametersDatabase parameters = GameParametersDatabase.Instance;
            int day = Enumerable.Range(1, parameters.NumDays - 1).First(d => WeatherDatabase.Instance[d].Type == WeatherTypes.Snow);
            int snowMonth = parameters.SnowStartingMonth, snowDayOfMonth = parameters.SnowStartingDayOfMonth;
            parameters.SnowStartingMonth = parameters.StartingDate.AddDays(day - 1).Month;
            parameters.SnowStartingDayOfMonth = parameters.StartingDate.AddDays(day - 1).Day;
            GameManager.JumpToDay(day);
            GameLevelManager.LoadLevel("Map");
            Map3DDayNightCycle cycle = null;
            FieldInfo initialized = typeof(Map3DDayNightCycle).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(Play(session, () => GameManager.DayStarted && (cycle = Object.FindObjectOfType<Map3DDayNightCycle>()) != null && (bool)initialized.GetValue(cycle), 3000), session.Log.ToString());
            SnowManager snow = Object.FindObjectOfType<SnowManager>();
            Animator lighting = (Animator)typeof(Map3DDayNightCycle).GetField("LightingAnimator", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cycle);

            // On a snow day the locations show their snow.
            LocationSnowOverlay overlay = Object.FindObjectOfType<LocationSnowOverlay>();
            Assert.True(overlay.GetComponent<UnityEngine.UI.Image>().enabled);

            // In the weather's hours it snows: the particles start to fall.
            MoveClockTo(Mathf.Max(WeatherDatabase.Instance[day].Start, GameManager.State.DayStartHour) + 0.5f);
            Assert.True(Play(session, () => snow.IsSnowing && snow.GetComponent<ParticleSystem>().emission.enabled, 600), GameManager.State.TimeOfDay.ToString());
            MoveClockTo(WeatherDatabase.Instance[day].End + 0.5f);
            Assert.True(Play(session, () => !snow.IsSnowing, 600), GameManager.State.TimeOfDay.ToString());

            // At dusk the lamps come on.
            MoveClockTo(GameParametersDatabase.Instance.NightStartHour - 1.5f);
            Assert.True(Play(session, () => lighting.GetBool(Animator.StringToHash("LampIsOn")), 600), GameManager.State.TimeOfDay.ToString());

            parameters.SnowStartingMonth = snowMonth;
            parameters.SnowStartingDayOfMonth = snowDayOfMonth;
            GameSettings.Current.Tutorial = seen;
            GameLevelManager.LoadLevel("MainMenu", false, GameManager.GameOver);
            Assert.True(Play(session, () => !GameLevelManager.IsLoading && Object.FindObjectOfType<MainMenu>() != null && !ScreenFade.IsFading && !WindowManager.AnyWindowOpen, 1800), session.Log.ToString());
        }
    }
}
