/*
 * Drives the map's lighting animation, lamp and snow from the current game day and clock. Start
 * reads that day's weather window, picks the 2D or 3D map and decides whether the lamp comes on in
 * the morning. It then waits for open windows to close and jumps the lighting clip to the current
 * hour. Update runs only after Start finishes: it pauses the clip, switches the lamp and toggles
 * snow.
 */
using UnityEngine;
using System.Collections;

public class Map3DDayNightCycle : MonoBehaviour
{

    [SerializeField] private Animator LightingAnimator;
    [SerializeField] private SnowManager Snow;
    [SerializeField] private GameObject Map3D;
    [SerializeField] private GameObject Map2D;

    /// <summary>
    /// Snow window for the day in game time, compared against HoursPassed; both stay 0 on day 0.
    /// </summary>
    private float startTime;
    private float endTime;

    private bool isSnowyDay;

    private bool initialized;

    private bool turnOnLightInTheMorning;

    /// <summary>
    /// Seconds since Update began running; the lamp is held off for the first second.
    /// </summary>
    private float time;

    private bool isLampOn;

    private IEnumerator Start()
    {
        // Day 0 has no weather lookup, so snow stays off; the lamp is lit immediately.
        if (GameManager.State.Day != 0)
        {
            this.startTime = GameUtilities.DataTimeToGameTime(WeatherDatabase.Instance[GameManager.State.Day].Start);
            endTime = GameUtilities.DataTimeToGameTime(WeatherDatabase.Instance[GameManager.State.Day].End);

            this.isSnowyDay = GameManager.State.IsSnowing;

        }
        else
        {
            SetLamp(true);
        }

        Map2D.SetActive(GameManager.State.Day == 1);
        Map3D.SetActive(GameManager.State.Day != 1);

        turnOnLightInTheMorning = GameManager.State.Day != 1
            && GameManager.State.Day != 19
            && GameManager.State.Day != 30
            && GameManager.State.Day != 37
            && GameManager.State.Day != 38
            && GameManager.State.Day != 39;

        yield return null;
        // The clip is positioned only after one frame and after every window has closed.
        yield return new WaitWhile(()=> WindowManager.AnyWindowOpen);

        float diff = GameManager.State.TimeOfDay.Hour - GameParametersDatabase.Instance.FullDayStartHour;

        // This local shadows the weather field of the same name. It is the normalized clip
        // position: hour 10 with a day starting at 8 and lasting 16 hours gives 2 / 16 = 0.125.
        float startTime = diff / GameParametersDatabase.Instance.FullDayLengthInHours;

        Debug.Log("startTime: " + startTime);
        LightingAnimator.Play("MapLightDayNight", 0, startTime);

        initialized = true;
    }

    private void Update()
    {
        if (!initialized || !GameManager.GameInitialized)
        {
            return;
        }

        time += Time.deltaTime;

        // The clip freezes only while a started day is paused or its shift is over.
        if ((GameManager.IsPaused || GameManager.State.ShiftFinished) && GameManager.DayStarted)
        {
            LightingAnimator.speed = 0;
        }
        else
        {
            LightingAnimator.speed = 1;
        }


        // Because && binds tighter than ||, the lamp is on during the first three hours on
        // morning-light days, or whenever it is getting dark, each only after the first second.
        SetLamp(turnOnLightInTheMorning && time > 1 && GameManager.State.HoursPassed < 3 || GameManager.State.IsGettingDark && time > 1);

        UpdateWeather();
    }

    private void SetLamp(bool on)
    {
        // The guard keeps the on and off sounds from replaying every frame.
        if (this.isLampOn == on)
        {
            return;
        }
        this.isLampOn = on;

        if (on)
        {
            SoundEffectManager.PlaySound("LampOn");
        }
        else
        {
            SoundEffectManager.PlaySound("LampOff");
        }


        LightingAnimator.SetBool("LampIsOn", isLampOn);
    }

    private void UpdateWeather()
    {
        if (isSnowyDay)
        {
            // Snow falls only strictly between the day's start and end times.
            Snow.IsSnowing = GameManager.State.HoursPassed > startTime && GameManager.State.HoursPassed < endTime;
        }
    }
}
