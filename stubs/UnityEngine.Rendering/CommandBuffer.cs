// Stand-in for UnityEngine.Rendering (Unity engine): a command buffer that records nothing, and the enums the scripts name.
namespace UnityEngine.Rendering
{
    public enum CameraEvent
    {
        AfterForwardOpaque = 1
    }

    public enum ShadowCastingMode
    {
        On = 1,
        TwoSided,
        ShadowsOnly
    }

    public enum RenderQueue
    {
        Transparent = 3000
    }

    public enum GraphicsDeviceType
    {
        Null = 4
    }

    public sealed class CommandBuffer
    {
        public string name { get; set; } = string.Empty;

        public void Clear()
        {
        }

        public void DrawRenderer(Renderer renderer, Material material)
        {
        }
    }
}
