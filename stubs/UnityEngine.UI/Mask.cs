// Stand-in for UnityEngine.UI.RectMask2D (Unity UI): clips nothing, as nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RectMask2D : UIBehaviour
    {
    }
}
