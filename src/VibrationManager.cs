/*
 * Plays gamepad rumble patterns, each made of a low and a high curve set in the inspector. The
 * static PlayVibration and StopVibration calls go to the instance set in the latest Awake. That
 * instance stores the pattern and resets the time. Each Update samples both curves at the elapsed
 * time, scales them by a fade multiplier and passes them to InputManager.Vibrate. Playback ends at
 * the end of the curves unless looping, or when a fade-out brings the multiplier to zero.
 */
using System;
using UnityEngine;

public class VibrationManager : MonoBehaviour
{
    [SerializeField]
    VibrationData[] Vibrations;

    [SerializeField, Space, InspectorButton("Test", "TestVibration", true, 50f)]
    private int TestIndex;

    static VibrationManager instance;
    VibrationData playingVibration;
    float playTime;
    bool looping;
    float multiplier;
    float fadeOutDuration;

    [Serializable]
    public class VibrationData
    {
        public float Duration
        {
            get
            {
                // The time of the last key in the longer curve, with an empty curve counting as 0.
                // If Low ends at 0.4 and High at 0.6, the duration is 0.6.
                float durationOfLow = Low.length > 0 ? Low[Low.length - 1].time : 0;
                float durationOfHigh = High.length > 0 ? High[High.length - 1].time : 0;
                return Mathf.Max(durationOfLow, durationOfHigh);
            }
        }

        public AnimationCurve Low;
        public AnimationCurve High;
    }

    public static void PlayVibration(VibrationTypes vibration, bool looping = false)
    {
        if (instance != null)
        {
            // The enum value is used as an index into Vibrations, so their orders must match.
            instance.PlayInternal((int)vibration, looping);
        }
    }

    public static void StopVibration(float fadeDuration = 0)
    {
        if (instance != null)
        {
            instance.FadeOutInternal(fadeDuration);
        }
    }

    void PlayInternal(int index, bool looping)
    {
        // Stops any current rumble before switching, and resets the time, the fade and the
        // multiplier.
        InputManager.StopVibration();
        playingVibration = Vibrations[index];
        playTime = 0;
        this.looping = looping;
        fadeOutDuration = 0;
        multiplier = 1;
    }

    void FadeOutInternal(float duration)
    {
        // Zero stops at once. A positive duration fades linearly; a negative one is stored but
        // never applied, since only positive values fade.
        if (duration == 0)
        {
            InputManager.StopVibration();
            playingVibration = null;
        }
        else
        {
            fadeOutDuration = duration;
        }
    }

    void TestVibration()
    {
        if (TestIndex >= Vibrations.Length)
        {
            return;
        }

        PlayInternal(TestIndex, false);
    }

    void Awake()
    {
        // Each Awake overwrites the static reference, so the last one awakened receives the static
        // calls.
        instance = this;
    }

    void Update()
    {
        UpdatePlayback();
    }

    void UpdatePlayback()
    {
        if (playingVibration == null)
        {
            return;
        }

        // The end is checked before sampling, so a looping pattern restarts from time 0 on the
        // same frame.
        if (playTime >= playingVibration.Duration)
        {
            if (looping)
            {
                playTime = 0;
            }
            else
            {
                InputManager.StopVibration();
                playingVibration = null;
                return;
            }
        }

        float low = playingVibration.Low.Evaluate(playTime);
        float high = playingVibration.High.Evaluate(playTime);

        InputManager.Vibrate(low * multiplier, high * multiplier);

        if (fadeOutDuration > 0)
        {
            // This frame's output uses the multiplier before it is lowered. A 0.5 second fade at
            // 60 frames per second loses about 0.033 per frame and stops after about 30 frames.
            multiplier -= Time.deltaTime / fadeOutDuration;
            if (multiplier <= 0)
            {
                InputManager.StopVibration();
                playingVibration = null;
                return;
            }
        }

        playTime += Time.deltaTime;
    }
}
