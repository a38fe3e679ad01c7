// Stand-in for UnityEngine.Canvas and UnityEngine.CanvasGroup (Unity UI): plain state; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private Camera m_WorldCamera;
        [SerializeField] private int m_SortingOrder;

        public Camera worldCamera
        {
            get { return m_WorldCamera; }
            set { m_WorldCamera = value; }
        }

        public float scaleFactor { get; set; } = 1f;

        /// <summary>Canvases with a higher order are drawn over those with a lower one.</summary>
        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        /// <summary>Nothing waits to be laid out or drawn.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}
