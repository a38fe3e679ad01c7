// Stand-in for UnityEngine.QualitySettings and RenderSettings (Unity engine): hold the settings.
namespace UnityEngine
{
    public enum ShadowResolution
    {
        Low,
        Medium,
        High
    }

    public static class QualitySettings
    {
        public static float shadowDistance { get; set; } = 150f;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static int vSyncCount { get; set; } = 1;
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }
}
