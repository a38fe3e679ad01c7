// Stand-in for the layout components of UnityEngine.UI (Unity UI): their settings as plain state; preferred sizes summed from the children.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1f;
        [SerializeField] private float m_MinHeight = -1f;
        [SerializeField] private float m_PreferredWidth = -1f;
        [SerializeField] private float m_PreferredHeight = -1f;

        public virtual bool ignoreLayout
        {
            get { return m_IgnoreLayout; }
            set { m_IgnoreLayout = value; }
        }

        public virtual float minWidth
        {
            get { return m_MinWidth; }
            set { m_MinWidth = value; }
        }

        public virtual float minHeight
        {
            get { return m_MinHeight; }
            set { m_MinHeight = value; }
        }

        public virtual float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { m_PreferredWidth = value; }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        /// <summary>Lays its children along the height (a vertical group) or beside each other.</summary>
        internal virtual bool StacksVertically
        {
            get { return false; }
        }

        internal virtual float Spacing
        {
            get { return 0f; }
        }

        /// <summary>The children that take part in the layout: active, and not ignoring it.</summary>
        private RectTransform[] LaidOutChildren()
        {
            return transform.children
                .Where(c => c.gameObject.activeInHierarchy && c is RectTransform)
                .Where(c => c.gameObject.GetComponents<LayoutElement>().All(e => !e.enabled || !e.ignoreLayout))
                .Cast<RectTransform>().ToArray();
        }

        public virtual float preferredHeight
        {
            get
            {
                float[] heights = LaidOutChildren().Select(LayoutUtility.GetPreferredHeight).ToArray();
                if (!StacksVertically)
                {
                    return heights.Length > 0 ? heights.Max() : 0f;
                }
                // Unity also adds the group's padding, which this stub lacks; here the heights are
                // summed with one spacing between each pair, so 30 and 40 with spacing 10 give 80.
                return heights.Sum() + Spacing * Mathf.Max(0, heights.Length - 1);
            }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private float m_Spacing;

        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }

        internal override float Spacing
        {
            get { return m_Spacing; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool StacksVertically
        {
            get { return true; }
        }
    }

    /// <summary>
    /// Unlike Unity, whose grid takes its preferred height from cell size, rows, spacing and
    /// padding, this stub's grid reports its tallest child and ignores its spacing.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] private Vector2 m_Spacing;

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public static class LayoutUtility
    {
        /// <summary>The largest preferred height of the layout elements on the object (LayoutElement values win when set).</summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            float height = 0f;
            foreach (Component c in rect.gameObject.GetComponents<Component>())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled)
                {
                    continue;
                }
                // Only a set preferred height lets the element win; unlike Unity, a set minHeight
                // without a preferred height is ignored rather than putting a floor under the
                // result.
                if (c is LayoutElement element && element.preferredHeight >= 0f)
                {
                    return Mathf.Max(element.minHeight, element.preferredHeight);
                }
                if (c is LayoutGroup group)
                {
                    height = Mathf.Max(height, group.preferredHeight);
                }
                else if (c is Image image)
                {
                    height = Mathf.Max(height, image.preferredHeight);
                }
                else if (c is TMPro.TMP_Text text)
                {
                    height = Mathf.Max(height, text.preferredHeight);
                }
            }
            return height;
        }
    }
}
