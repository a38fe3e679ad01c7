// Stand-in for UnityEngine.Sprite (Unity engine): a named blank image.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D image;

        /// <summary>The sprite's texture: a small blank one unless the asset brought its own.</summary>
        public Texture2D texture
        {
            get { return image ?? (image = new Texture2D(1, 1) { name = name }); }
        }
    }
}
