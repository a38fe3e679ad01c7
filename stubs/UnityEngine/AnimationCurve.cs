// Stand-in for UnityEngine.AnimationCurve, Keyframe and Gradient (Unity engine): their keys, evaluated with real interpolation.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] keys = new Keyframe[0];

        public int length
        {
            get { return keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return keys[index]; }
        }

        /// <summary>Cubic Hermite between the keys with their tangents; clamped to the first and last key.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            // Holds the first key's value before it and the last key's value after it, as Unity
            // does under its clamp wrap modes but not when a curve loops or ping-pongs.
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time <= b.time)
                {
                    float dt = b.time - a.time;
                    if (dt <= 0f)
                    {
                        return b.value;
                    }
                    float t = (time - a.time) / dt;
                    float t2 = t * t, t3 = t2 * t;
                    // Unlike Unity, tangent weights are ignored, so weighted keys bend differently
                    // here.
                    return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                        + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        internal float value;
        internal float inTangent;
        internal float outTangent;
    }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] colorKeys = { new GradientColorKey { color = Color.white, time = 0f }, new GradientColorKey { color = Color.white, time = 1f } };
        private GradientAlphaKey[] alphaKeys = { new GradientAlphaKey { alpha = 1f, time = 0f }, new GradientAlphaKey { alpha = 1f, time = 1f } };

        /// <summary>The colour and alpha keys blended linearly at the time.</summary>
        public Color Evaluate(float time)
        {
            // Always blends linearly; Unity's Gradient can also use its Fixed mode, which does not
            // blend between keys.
            Color c = Blend(colorKeys, time, k => k.time, k => k.color, Color.Lerp, Color.white);
            c.a = Blend(alphaKeys, time, k => k.time, k => k.alpha, Mathf.Lerp, 1f);
            return c;
        }

        private static TValue Blend<TKey, TValue>(TKey[] keys, float time, Func<TKey, float> timeOf, Func<TKey, TValue> valueOf, Func<TValue, TValue, float, TValue> lerp, TValue fallback)
        {
            if (keys == null || keys.Length == 0)
            {
                return fallback;
            }
            if (time <= timeOf(keys[0]))
            {
                return valueOf(keys[0]);
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= timeOf(keys[i]))
                {
                    float span = timeOf(keys[i]) - timeOf(keys[i - 1]);
                    float t = span <= 0f ? 1f : (time - timeOf(keys[i - 1])) / span;
                    return lerp(valueOf(keys[i - 1]), valueOf(keys[i]), t);
                }
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
    }
}
