/*
 * Hold-to-confirm button: while it is pressed, a fill overlay grows across the button's width;
 * when released, it drains again. A full bar fires OnActivated once. Pointer events and the public
 * OnButtonDown/OnButtonUp set the same holding flag, and OnEnable resets all state so the button
 * works again after re-enabling.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TutorialFillButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private RectTransform FillOverlay;

	[SerializeField]
	private float FillSpeed = 1;

	[SerializeField]
	private UnityEvent OnActivated;

	private bool holding;
	private bool wasHolding;
	private float fill;
	private bool activated;

	void Update() {
		if (activated) {
			return;
		}
		if (!holding) {
			// FillSpeed is in full bars per second, so at 1 one second of holding fills the bar
			// from empty.
			fill -= Time.deltaTime * FillSpeed;
		} else {
			fill += Time.deltaTime * FillSpeed;
		}
		fill = Mathf.Clamp01(fill);
		FillOverlay.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, RectTransform.rect.width * fill);
		if (holding && !wasHolding) {
			SoundEffectManager.PlaySound("Select");
		}
		// Clamp01 above makes exactly 1 reachable. Once activated is set, Update does nothing
		// until OnEnable runs.
		if (fill == 1) {
			OnActivated.Invoke();
			activated = true;
			fill = 1;
			SoundEffectManager.PlaySound("Click");
		}
		wasHolding = holding;

	}

	public void OnButtonDown() {
		holding = true;
	}

	public void OnButtonUp() {
		holding = false;
	}

	void OnEnable() {
		fill = 0;
		activated = false;
		holding = false;
		wasHolding = false;
	}

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
		OnButtonDown();
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
		OnButtonUp();
    }
}
