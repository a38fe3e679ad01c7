// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener (Unity engine): hold their state; play nothing, so a sound that does not loop is over on the next frame.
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

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>From Play until Stop; a sound that does not loop has nothing to play and ends after its first frame.</summary>
        public bool isPlaying
        {
            get { return playing && !paused && (loop || Time.frameCount <= playFrame); }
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
            if (!isPlaying)
            {
                playing = true;
                paused = false;
                playFrame = Time.frameCount;
            }
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        public void UnPause()
        {
            paused = false;
        }
    }

    public sealed class AudioClip : Object
    {
        /// <summary>In seconds; a blank clip has none.</summary>
        public float length { get; }
    }

    public sealed class AudioListener : Behaviour
    {
    }
}
