// Stand-in for Rewired.Integration.UnityUI.RewiredStandaloneInputModule (Rewired input plug-in): the UI input module; keeps
// which pointer kinds it allows, and each frame, as Unity's pointer input modules do, sends pointer-exit and pointer-enter
// events to the objects the mouse leaves and enters (the first graphic under the mouse, then its parents).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
        public bool allowMouseInput { get; set; } = true;

        public bool allowMouseInputIfTouchSupported { get; set; } = true;

        public bool allowTouchInput { get; set; } = true;

        private readonly List<RaycastResult> raycastResults = new List<RaycastResult>();
        private readonly List<GameObject> hovered = new List<GameObject>();
        private PointerEventData pointer;

        private void Update()
        {
            EventSystem system = GetComponent<EventSystem>();
            if (system == null || !system.isActiveAndEnabled || !allowMouseInput)
            {
                return;
            }
            if (pointer == null)
            {
                pointer = new PointerEventData(system);
            }
            pointer.position = Input.mousePosition;
            system.RaycastAll(pointer, raycastResults);
            pointer.pointerCurrentRaycast = raycastResults.Count > 0 ? raycastResults[0] : new RaycastResult();
            HandlePointerExitAndEnter(pointer.pointerCurrentRaycast.gameObject);
        }

        /// <summary>The objects left (from the old one up to the first parent they share) get exit, the new ones enter.</summary>
        private void HandlePointerExitAndEnter(GameObject target)
        {
            hovered.RemoveAll(go => go == null);
            List<GameObject> entered = new List<GameObject>();
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                entered.Add(t.gameObject);
            }
            foreach (GameObject go in hovered.ToArray())
            {
                if (!entered.Contains(go))
                {
                    hovered.Remove(go);
                    ExecuteEvents.Execute<IPointerExitHandler>(go, pointer, (h, d) => h.OnPointerExit((PointerEventData)d));
                }
            }
            foreach (GameObject go in entered)
            {
                if (!hovered.Contains(go))
                {
                    hovered.Add(go);
                    ExecuteEvents.Execute<IPointerEnterHandler>(go, pointer, (h, d) => h.OnPointerEnter((PointerEventData)d));
                }
            }
        }
    }
}
