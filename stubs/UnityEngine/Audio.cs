// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): hold their state and play nothing audible; a source's time
// runs on with the frames' unscaled time while it plays, so a clip that does not loop is over after its length (one without a length after a frame).
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear
    }

    public sealed class AudioSource : Behaviour
    {
        [System.NonSerialized] private bool playing, paused;
        [System.NonSerialized] private int playFrame;
        [System.NonSerialized] private float startTime, pauseTime, stoppedTime, oneShotEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        /// <summary>Seconds into the clip: runs on while playing, loops with the clip, and stays at the clip's end once it is over.</summary>
        public float time
        {
            get
            {
                if (!playing)
                {
                    return stoppedTime;
                }
                float length = clip != null ? clip.length : 0f;
                float elapsed = (paused ? pauseTime : Time.unscaledTime) - startTime;
                if (length <= 0f)
                {
                    return 0f;
                }
                return loop ? elapsed % length : Mathf.Min(elapsed, length);
            }
            set
            {
                stoppedTime = value;
                startTime = (paused ? pauseTime : Time.unscaledTime) - value;
            }
        }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>From Play until Stop, or until a clip that does not loop has played its length (a clip without one ends after its first frame).</summary>
        public bool isPlaying
        {
            get
            {
                if (paused)
                {
                    return false;
                }
                float length = clip != null ? clip.length : 0f;
                bool clipPlaying = playing && (loop || (length > 0f ? Time.unscaledTime - startTime < length : Time.frameCount <= playFrame));
                return clipPlaying || Time.unscaledTime < oneShotEnd;
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            playFrame = Time.frameCount;
            time = 0f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // The shot plays beside the source's own clip, through its length.
            if (clip != null)
            {
                oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + clip.length);
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            stoppedTime = 0f;
            oneShotEnd = 0f;
        }

        public void Pause()
        {
            if (!paused)
            {
                paused = true;
                pauseTime = Time.unscaledTime;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startTime += Time.unscaledTime - pauseTime;
            }
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>In seconds; a blank clip (all the stand-in has) is a few seconds of silence.</summary>
        public float length { get; } = 2f;
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
