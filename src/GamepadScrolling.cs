/*
 * Scrolls a ScrollRect vertically from the scroll input axis, but only when the owning window and
 * focus group, each optional, have focus and no item navigation is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamepadScrolling : MonoBehaviour
{
	[SerializeField]
	private ScrollRect Scroll;

	[SerializeField]
	private BaseWindow Window;

	[SerializeField]
	private UIFocusGroup UIGroup;

	[SerializeField]
	private UIGroupNavigation ItemsNavigation;

	[SerializeField]
	private float PixelsPerSecond = 300f;

	private void Reset()
	{
		Scroll = GetComponentInChildren<ScrollRect>(true);
		Window = GetComponentInParent<BaseWindow>();
		UIGroup = GetComponentInParent<UIFocusGroup>();
	}

	private void Update()
	{
		if (!(Window != null) || Window.HasFocus)
		{
			if (!(UIGroup != null) || UIGroup.HasFocus)
			{
				if (ItemsNavigation == null || ItemsNavigation.IsDisabled)
				{
					DoScrolling();
				}
			}
		}
	}

	private void DoScrolling()
	{
		float axis = InputManager.GetAxis(InputActions.Scroll);
		// Axis values with magnitude under 0.2 are treated as rest.
		if (!(Mathf.Abs(axis) < 0.2f))
		{
			float overflowHeight = Scroll.content.rect.height - Scroll.viewport.rect.height;
			// Dividing by the hidden content height turns a pixel speed into normalized units. For
			// example, 300 px/s over 600 px of overflow moves 0.5 per second.
			float normalizedSpeed = PixelsPerSecond / overflowHeight;
			axis *= Time.deltaTime * normalizedSpeed;
			Scroll.verticalNormalizedPosition = Mathf.Clamp01(Scroll.verticalNormalizedPosition + axis);
		}
	}
}
