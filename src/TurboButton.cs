/*
 * Adds auto-repeat to a Button: while the pointer is held on it, or the mapped arrow direction is
 * held, it clicks repeatedly. Repeats start after InitialDelay, and the interval shrinks toward
 * MinDelay at a rate set by Acceleration. Nothing runs without an EventSystem, or while a set
 * SelectableParent is not selected. Clicks go through Button.OnPointerClick only when the button
 * is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TurboButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	private Button Button;

	[SerializeField]
	private ArrowKeys ActivationKey;

	[SerializeField]
	private GameObject SelectableParent;

	[SerializeField]
	private float InitialDelay = 0.2f;

	[SerializeField]
	private float MinDelay = 0.03f;

	[SerializeField]
	private float Acceleration = 1f;

	private float currentDelay;

	private bool wasKeyBeingPressed;

	private bool isPressing;

	private float timeSinceLastActivation;

	private PointerEventData eventData;

	private void Reset()
	{
		Button = GetComponent<Button>();
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		// A normal click restarts the interval, so no repeat follows right after it.
		timeSinceLastActivation = 0f;
	}

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		isPressing = true;
		timeSinceLastActivation = 0f;
		currentDelay = InitialDelay;
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		isPressing = false;
	}

	private void Update()
	{
		if (EventSystem.current != null && (!(SelectableParent != null) || !(EventSystem.current.currentSelectedGameObject != SelectableParent)))
		{
			// The delay drops by Acceleration times InitialDelay per second of unscaled time. With
			// the defaults, 0.2 s falls to the 0.03 s floor in about 0.85 s.
			currentDelay -= Acceleration * InitialDelay * Time.unscaledDeltaTime;
			currentDelay = Mathf.Clamp(currentDelay, MinDelay, InitialDelay);
			UpdateInput();
			if (isPressing)
			{
				timeSinceLastActivation += Time.unscaledDeltaTime;
				if (timeSinceLastActivation > currentDelay)
				{
					RaiseClick();
				}
			}
		}
	}

	private void UpdateInput()
	{
		// A fresh press in the mapped direction clicks once immediately.
		if (KeyPressed())
		{
			RaiseClick();
		}
		bool flag = KeyBeingPressed();
		// Repeating starts only on the second consecutive frame the key is held, so the first
		// frame gives just the single click above.
		if (wasKeyBeingPressed)
		{
			if (flag)
			{
				if (!isPressing)
				{
					isPressing = true;
					timeSinceLastActivation = 0f;
					currentDelay = InitialDelay;
				}
			}
			else
			{
				isPressing = false;
			}
		}
		wasKeyBeingPressed = flag;
	}

	private bool KeyPressed()
	{
		if (ActivationKey == ArrowKeys.None)
		{
			return false;
		}
		Vector2 axis2DDown = InputManager.GetAxis2DDown();
		switch (ActivationKey)
		{
		case ArrowKeys.Left:
			return axis2DDown.x < -0.25f;
		case ArrowKeys.Right:
			return axis2DDown.x > 0.25f;
		case ArrowKeys.Up:
			return axis2DDown.y > 0.25f;
		case ArrowKeys.Down:
			return axis2DDown.y < -0.25f;
		default:
			return false;
		}
	}

	private bool KeyBeingPressed()
	{
		if (ActivationKey == ArrowKeys.None)
		{
			return false;
		}
		switch (ActivationKey)
		{
		case ArrowKeys.Left:
			return Input.GetAxisRaw("Horizontal") < -0.25f;
		case ArrowKeys.Right:
			return Input.GetAxisRaw("Horizontal") > 0.25f;
		case ArrowKeys.Up:
			return Input.GetAxisRaw("Vertical") > 0.25f;
		case ArrowKeys.Down:
			return Input.GetAxisRaw("Vertical") < -0.25f;
		default:
			return false;
		}
	}

	private void RaiseClick()
	{
		if (Button.IsInteractable())
		{
			if (eventData == null)
			{
				eventData = new PointerEventData(EventSystem.current);
			}
			Button.OnPointerClick(eventData);
			timeSinceLastActivation = 0f;
		}
	}
}
