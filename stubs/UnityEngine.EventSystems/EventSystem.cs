// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): the enabled one is current and keeps the selected object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        [System.NonSerialized] private GameObject selected;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        public bool alreadySelecting { get; private set; }

        public int pixelDragThreshold { get; set; } = 10;

        /// <summary>Deselects the old object and selects the new one, calling their handlers.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            alreadySelecting = true;
            if (selected != this.selected)
            {
                ExecuteEvents.Execute<IDeselectHandler>(this.selected, pointer, (h, d) => h.OnDeselect(d));
                this.selected = selected;
                ExecuteEvents.Execute<ISelectHandler>(selected, pointer, (h, d) => h.OnSelect(d));
            }
            alreadySelecting = false;
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        /// <summary>
        /// The graphics under the pointer, the one drawn last (on top) first. Nothing is laid out or drawn, so a graphic's
        /// place on the screen is known only when it stretches over its parent all the way up to its canvas, which covers
        /// the screen: those are hit wherever the pointer is, when they are active, enabled, raycast targets and no
        /// canvas group above them stops raycasts; no other graphic is hit.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject hit in ScreenHits())
            {
                raycastResults.Add(new RaycastResult { gameObject = hit });
            }
        }

        /// <summary>The graphics that cover the whole screen and take the pointer, the one drawn last first.</summary>
        internal static List<GameObject> ScreenHits()
        {
            List<KeyValuePair<string, GameObject>> hits = new List<KeyValuePair<string, GameObject>>();
            foreach (UI.Graphic graphic in FindObjectsOfType<UI.Graphic>())
            {
                if (graphic.isActiveAndEnabled && graphic.raycastTarget && CoversScreen(graphic.transform))
                {
                    hits.Add(new KeyValuePair<string, GameObject>(DrawOrder(graphic.transform), graphic.gameObject));
                }
            }
            hits.Sort((a, b) => string.CompareOrdinal(b.Key, a.Key));
            return hits.ConvertAll(hit => hit.Value);
        }

        private static bool CoversScreen(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return false;
                }
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    return canvas.enabled;
                }
                RectTransform rt = t as RectTransform;
                if (rt == null || rt.anchorMin != Vector2.zero || rt.anchorMax != new Vector2(1f, 1f) || rt.offsetMin != Vector2.zero || rt.offsetMax != Vector2.zero)
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>What is drawn later sorts later: the sorting order of the outermost canvas above it, then its place in the hierarchy.</summary>
        internal static string DrawOrder(Transform t)
        {
            int sorting = 0;
            for (Transform p = t; p != null; p = p.parent)
            {
                Canvas canvas = p.GetComponent<Canvas>();
                if (canvas != null)
                {
                    sorting = canvas.sortingOrder;
                }
            }
            return (sorting + 50000).ToString("D6") + "/" + HierarchyOrder(t);
        }

        /// <summary>Its root in the order the roots were made, then sibling indices from the root down.</summary>
        internal static string HierarchyOrder(Transform t)
        {
            string order = "";
            for (; t.parent != null; t = t.parent)
            {
                order = t.GetSiblingIndex().ToString("D4") + "/" + order;
            }
            return t.gameObject.GetInstanceID().ToString("D10") + "/" + order;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }
    }
}
