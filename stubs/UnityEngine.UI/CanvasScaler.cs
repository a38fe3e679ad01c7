// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI): its settings as plain state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
