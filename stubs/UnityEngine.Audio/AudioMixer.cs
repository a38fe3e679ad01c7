// Stand-in for UnityEngine.Audio (Unity engine): the mixer keeps the snapshot weights it was given; mixes nothing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public sealed class AudioMixer : Object
    {
        [System.NonSerialized] private readonly Dictionary<AudioMixerSnapshot, float> weights = new Dictionary<AudioMixerSnapshot, float>();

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
    }
}
