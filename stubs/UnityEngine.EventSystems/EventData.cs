// Stand-in for the event data of UnityEngine.EventSystems (Unity UI): BaseEventData, PointerEventData, AxisEventData, RaycastResult.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            // With no event system this stub gives null where Unity's getter would throw, and it
            // has no setter.
            get { return eventSystem != null ? eventSystem.currentSelectedGameObject : null; }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left,
            Right,
            Middle
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        /// <summary>
        /// These setters, and RaycastResult's, are internal here, while Unity lets any script set
        /// them.
        /// </summary>
        public InputButton button { get; internal set; }

        public Vector2 scrollDelta { get; internal set; }

        public RaycastResult pointerCurrentRaycast { get; internal set; }

        public GameObject pointerDrag { get; internal set; }

        public Camera enterEventCamera { get; internal set; }

        public Camera pressEventCamera { get; internal set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; internal set; }
    }
}
