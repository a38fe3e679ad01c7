// Stand-in for the Unity player's mouse and keyboard on named UI objects: the console player's "click NAME" gives the named
// object the pointer's enter, down, up and click as the mouse would ("hold NAME" keeps it down a while, "drag NAME TARGET" drags it
// onto the target), and "type TEXT" types into the focused input field.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static class Pointer
    {
        private static GameObject hovered;

        /// <summary>
        /// The active objects whose name is the path's last part and whose parents carry its earlier parts ("Content/Send"),
        /// in the order of the hierarchy; of those, only ones the pointer can reach (no canvas group above them stops raycasts,
        /// and no graphic that covers the whole screen and takes the pointer, a window's dark screen, is drawn over them).
        /// </summary>
        public static List<GameObject> Find(string nameOrPath)
        {
            string[] parts = nameOrPath.Split('/');
            return InHierarchyOrder(g => Ends(g.transform, parts));
        }

        /// <summary>
        /// What the player sees: each active object that takes a click or a press (buttons, list items, cards, fields) as
        /// "click PATH", with "(disabled)" where it refuses and the first text on it; and each other text shown, by its path.
        /// </summary>
        public static IEnumerable<string> Look()
        {
            foreach (GameObject g in InHierarchyOrder(g => true))
            {
                string path = g.name;
                for (Transform t = g.transform.parent; t != null; t = t.parent)
                {
                    path = t.name + "/" + path;
                }
                Transform clicked = Clicked(g.transform);
                if (clicked == g.transform)
                {
                    Selectable selectable = g.GetComponent<Selectable>();
                    // Its texts, but for those of the controls inside it (a list's arrows).
                    string text = string.Join(" | ", g.GetComponentsInChildren<Component>().Where(c => Clicked(c.transform) == g.transform).Select(Shown).Where(t => !string.IsNullOrEmpty(t)));
                    yield return "click " + path + (selectable != null && !selectable.IsInteractable() ? " (disabled)" : "") + (text.Length == 0 ? "" : ": " + text.Replace("\n", " "));
                }
                else if (clicked == null)
                {
                    string text = g.GetComponents<Component>().Select(Shown).FirstOrDefault(t => !string.IsNullOrEmpty(t));
                    if (text != null)
                    {
                        yield return path + ": " + text.Replace("\n", " ");
                    }
                }
            }
        }

        /// <summary>The object itself or its nearest parent that takes a click.</summary>
        private static Transform Clicked(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t.GetComponents<IEventSystemHandler>().Any(h => h is IPointerClickHandler || h is IPointerDownHandler))
                {
                    return t;
                }
            }
            return null;
        }

        private static string Shown(Component c)
        {
            return c is Text ? ((Text)c).text : c is TMPro.TMP_Text && ((Behaviour)c).enabled ? ((TMPro.TMP_Text)c).text
                : c is InputField ? ((InputField)c).text : c is TMPro.TMP_InputField ? ((TMPro.TMP_InputField)c).text : null;
        }

        /// <summary>Clicks the n-th (from 1) active object of that name or path; false when there is none.</summary>
        public static bool Click(string nameOrPath, int n = 1)
        {
            List<GameObject> found = Find(nameOrPath);
            if (n < 1 || found.Count < n)
            {
                return false;
            }
            Click(found[n - 1]);
            return true;
        }

        /// <summary>
        /// The mouse moves onto the object and clicks it: pointer exit to what it rested on, enter, then down and up on the
        /// object's press handler (its own or its nearest parent's), and the click when that handler is the click's handler too,
        /// as Unity's input module sends them. A Button calls what it is wired to only while interactable.
        /// </summary>
        public static void Click(GameObject target)
        {
            target = OnTop(target);
            Release(target, Press(target, Data(target)));
        }

        /// <summary>The mouse moves onto the object and its button goes down there; the object that took the press is returned.</summary>
        public static GameObject Press(GameObject target)
        {
            target = OnTop(target);
            return Press(target, Data(target));
        }

        /// <summary>The object, or the graphic over the whole screen drawn over it (a window's dark screen), which takes the pointer there.</summary>
        private static GameObject OnTop(GameObject target)
        {
            return OnTop(target, EventSystem.ScreenHits().FirstOrDefault());
        }

        private static GameObject OnTop(GameObject target, GameObject cover)
        {
            return cover == null || string.CompareOrdinal(EventSystem.DrawOrder(target.transform), EventSystem.DrawOrder(cover.transform)) >= 0 ? target : cover;
        }

        private static GameObject Press(GameObject target, PointerEventData data)
        {
            Hover(target, data);
            GameObject press = Handler<IPointerDownHandler>(target);
            if (press == null)
            {
                return Handler<IPointerClickHandler>(target);
            }
            ExecuteEvents.Execute<IPointerDownHandler>(press, data, (h, d) => h.OnPointerDown((PointerEventData)d));
            return press;
        }

        /// <summary>The mouse moves onto the object: pointer exit to what it rested on, then enter.</summary>
        private static void Hover(GameObject target, PointerEventData data)
        {
            if (hovered != target)
            {
                for (Transform t = hovered == null ? null : hovered.transform; t != null; t = t.parent)
                {
                    ExecuteEvents.Execute<IPointerExitHandler>(t.gameObject, data, (h, d) => h.OnPointerExit((PointerEventData)d));
                }
                hovered = target;
                for (Transform t = target.transform; t != null; t = t.parent)
                {
                    ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, data, (h, d) => h.OnPointerEnter((PointerEventData)d));
                }
            }
        }

        /// <summary>
        /// The mouse goes down on the object, moves onto the target and lets go there, as Unity's input module sends it: pointer down,
        /// exit and enter onto the target, begin drag and drag to the object's drag handler (its own or its nearest parent's; a press
        /// taken by another handler goes up there and gives no click), then up, the click when the press's handler is the target's
        /// click handler, else the drop to the target's drop handler, and end drag.
        /// </summary>
        public static void Drag(GameObject source, GameObject target)
        {
            GameObject cover = EventSystem.ScreenHits().FirstOrDefault();
            source = OnTop(source, cover);
            target = OnTop(target, cover);
            PointerEventData data = Data(source);
            GameObject press = Press(source, data);
            data.pointerDrag = Handler<IDragHandler>(source);
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
            Hover(target, data);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute<IBeginDragHandler>(data.pointerDrag, data, (h, d) => h.OnBeginDrag((PointerEventData)d));
                if (press != data.pointerDrag)
                {
                    ExecuteEvents.Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp((PointerEventData)d));
                    press = null;
                }
                ExecuteEvents.Execute<IDragHandler>(data.pointerDrag, data, (h, d) => h.OnDrag((PointerEventData)d));
            }
            if (!Release(target, press, data) && data.pointerDrag != null)
            {
                ExecuteEvents.Execute<IDropHandler>(Handler<IDropHandler>(target), data, (h, d) => h.OnDrop((PointerEventData)d));
            }
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute<IEndDragHandler>(data.pointerDrag, data, (h, d) => h.OnEndDrag((PointerEventData)d));
            }
        }

        /// <summary>The mouse button, pressed on that object, goes up: up to the press's handler, then the click if it handles it.</summary>
        public static void Release(GameObject target, GameObject press)
        {
            Release(target, press, Data(target));
        }

        /// <summary>The button goes up with that event's data; true when it was a click.</summary>
        private static bool Release(GameObject target, GameObject press, PointerEventData data)
        {
            if (press == null)
            {
                return false;
            }
            ExecuteEvents.Execute<IPointerUpHandler>(press, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            if (press != Handler<IPointerClickHandler>(target))
            {
                return false;
            }
            ExecuteEvents.Execute<IPointerClickHandler>(press, data, (h, d) => h.OnPointerClick((PointerEventData)d));
            return true;
        }

        private static PointerEventData Data(GameObject target)
        {
            PointerEventData data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            data.pointerCurrentRaycast = new RaycastResult { gameObject = target };
            return data;
        }

        /// <summary>The text goes into the focused input field key by key, as typing it would; false when no field has the focus.</summary>
        public static bool Type(string text)
        {
            GameObject focused = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            InputField field = focused == null ? null : focused.GetComponent<InputField>();
            TMPro.TMP_InputField tmpField = focused == null ? null : focused.GetComponent<TMPro.TMP_InputField>();
            if ((field == null || !field.IsInteractable()) && (tmpField == null || !tmpField.IsInteractable()))
            {
                return false;
            }
            foreach (char c in text)
            {
                if (field != null)
                {
                    field.Append(c);
                }
                else
                {
                    tmpField.Append(c);
                }
            }
            return true;
        }

        /// <summary>
        /// Whether a button would take a click that calls that method on that component: true when no active button is wired to
        /// it, or one of those is interactable.
        /// </summary>
        public static bool ButtonAllows(Component target, string method)
        {
            List<Button> wired = Object.FindObjectsOfType<Button>().Where(b => Calls(b.onClick.m_PersistentCalls, target, method)).ToList();
            return wired.Count == 0 || wired.Any(b => b.IsInteractable());
        }

        private static bool Calls(PersistentCall[] calls, Component target, string method)
        {
            return calls != null && calls.Any(c => c.m_Target == target.gameObject && c.m_MethodName == method && target.GetType().Name == c.m_TargetAssemblyTypeName.Split(',')[0].Split('.').Last());
        }

        /// <summary>The object itself or its nearest parent with an active, enabled handler of that kind.</summary>
        private static GameObject Handler<T>(GameObject target) where T : IEventSystemHandler
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (t.GetComponents<T>().Any(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static bool Ends(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Reachable(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The active objects the pointer can reach that are picked, in the order of the hierarchy: the roots in the order they
        /// were made, then sibling indices from the root down. What is drawn beneath the topmost graphic that covers the screen
        /// is out of reach; what is drawn over it, or in it, is not.
        /// </summary>
        private static List<GameObject> InHierarchyOrder(System.Func<GameObject, bool> picked)
        {
            GameObject cover = EventSystem.ScreenHits().FirstOrDefault();
            return Engine.AllGameObjects().Where(g => g.activeInHierarchy && picked(g) && Reachable(g.transform) && OnTop(g, cover) == g)
                .OrderBy(g => EventSystem.HierarchyOrder(g.transform), System.StringComparer.Ordinal).ToList();
        }
    }
}
