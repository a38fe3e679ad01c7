// Stand-in for UnityEngine.UI.ScrollRect and Scrollbar (Unity UI): content, viewport and scroll position as plain state;
// a change of position raises onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private Vector2 m_NormalizedPosition;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content
        {
            get { return m_Content; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
        }

        public Scrollbar verticalScrollbar
        {
            get { return m_VerticalScrollbar; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            // Unlike Unity, which derives the position from content and viewport bounds and moves
            // the content, this stub only stores it and raises onValueChanged at once.
            set
            {
                if (m_NormalizedPosition.y == value)
                {
                    return;
                }
                m_NormalizedPosition.y = value;
                m_OnValueChanged.Invoke(m_NormalizedPosition);
            }
        }
    }

    public class Scrollbar : Selectable
    {
    }
}
