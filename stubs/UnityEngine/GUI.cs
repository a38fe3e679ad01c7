// Stand-in for UnityEngine.GUI (Unity engine): the immediate-mode GUI draws nothing.
namespace UnityEngine
{
    public static class GUI
    {
        public static void DrawTexture(Rect position, Texture image)
        {
        }
    }
}
