/*
 * Plays a vibration when an audio source's playback time reaches each timestamp in turn; a caller
 * must call Update repeatedly while the sound plays.
 */
using UnityEngine;

public class SoundVibration
{
    private AudioSource sound;
    private VibrationTypes vibration;
    private float[] timestamps;
    private int currentIndex = -1;

    public SoundVibration(AudioSource sound, VibrationTypes vibration, params float[] timestamps)
    {
        this.sound = sound;
        this.vibration = vibration;
        this.timestamps = timestamps;
    }


    public void Update()
    {
        // Only the next timestamp is checked, so at most one vibration fires per call: with
        // timestamps 0.2 and 0.8, the first fires once time reaches 0.2, and the second only at
        // 0.8 or later.
        int newIndex = currentIndex + 1;
        if (newIndex >= timestamps.Length)
            return;

        var time = sound.time;
        var newTime = timestamps[newIndex];
        if (time >= newTime)
        {
            currentIndex = newIndex;
            VibrationManager.PlayVibration(vibration, false);
        }
    }
}
