// Stand-in for UnityEngine.Audio (Unity engine): the mixer keeps its parameters and the snapshot weights it was given; mixes nothing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        [System.NonSerialized] private readonly Dictionary<AudioMixerSnapshot, float> weights = new Dictionary<AudioMixerSnapshot, float>();
        [System.NonSerialized] private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter; every name is taken as exposed.</summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>The blend is reached at once: nothing is heard in between.</summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            this.weights.Clear();
            for (int i = 0; i < snapshots.Length; i++)
            {
                if (snapshots[i] != null)
                {
                    this.weights[snapshots[i]] = weights[i];
                }
            }
        }
    }

    public sealed class AudioMixerSnapshot : Object
    {
    }

    public sealed class AudioMixerGroup : Object
    {
        private AudioMixer mixer;

        /// <summary>The mixer the group belongs to; a blank group gets a blank mixer of its own.</summary>
        public AudioMixer audioMixer
        {
            get { return mixer ?? (mixer = new AudioMixer { name = name }); }
        }
    }
}
