// Stand-in for UnityEngine.PostProcessing (Unity's post-processing stack): the profile's effects and settings as plain state; nothing is drawn.
using System;

namespace UnityEngine.PostProcessing
{
    public sealed class PostProcessingProfile : ScriptableObject
    {
        public AntialiasingModel antialiasing = new AntialiasingModel();
        public BloomModel bloom = new BloomModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled { get; set; }
    }

    [Serializable]
    public sealed class AntialiasingModel : PostProcessingModel
    {
    }

    [Serializable]
    public sealed class BloomModel : PostProcessingModel
    {
    }

    [Serializable]
    public sealed class ChromaticAberrationModel : PostProcessingModel
    {
    }

    [Serializable]
    public sealed class ColorGradingModel : PostProcessingModel
    {
        public Settings settings { get; set; } = new Settings { basic = new BasicSettings { saturation = 1f }, channelMixer = new ChannelMixerSettings { red = new Vector3(1f, 0f, 0f), green = new Vector3(0f, 1f, 0f), blue = new Vector3(0f, 0f, 1f) } };

        [Serializable]
        public struct Settings
        {
            public BasicSettings basic;
            public ChannelMixerSettings channelMixer;
        }

        [Serializable]
        public struct BasicSettings
        {
            public float saturation;
        }

        [Serializable]
        public struct ChannelMixerSettings
        {
            public Vector3 red;
            public Vector3 green;
            public Vector3 blue;
        }
    }

    [Serializable]
    public sealed class DepthOfFieldModel : PostProcessingModel
    {
        public Settings settings { get; set; } = new Settings { focusDistance = 10f, focalLength = 50f };

        [Serializable]
        public struct Settings
        {
            public float focusDistance;
            public float focalLength;
        }
    }
}
