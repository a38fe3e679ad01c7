// Stand-in for UnityEngine.UI.VertexHelper (Unity UI): the mesh a graphic fills; holds nothing.
namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }
}
