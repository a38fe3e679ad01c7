/*
 * Cycles an index through a list of navigation groups with the Next and Previous actions, wrapping
 * at both ends. Input is only read while its window, found on this object or a parent, is focused
 * and completely open. With no window, it is read only while no window is open, and never during a
 * fullscreen fade message, a still-closing window or an exclusive input focus.
 */
using UnityEngine;

public class NavigationGroupSwitcher : MonoBehaviour
{
	[SerializeField]
	private UIGroupNavigation[] Groups;

	private BaseWindow window;

	private int index;

	private void Awake()
	{
		window = GetComponent<BaseWindow>();
		if (window == null)
		{
			window = GetComponentInParent<BaseWindow>();
		}
	}

	private void OnEnable()
	{
		// Each enable starts again from the first group.
		index = 0;
	}

	private void Update()
	{
		if (!HasFocus)
		{
			return;
		}
		if (InputManager.GetButtonDown(InputActions.Next))
		{
			DeactivateCurrentGroup();
			index++;
			// Wraps forward: with 3 groups, index 2 becomes 3, which exceeds 2, so it returns to
			// 0.
			if (index > Groups.Length - 1)
			{
				index = 0;
			}
			ActivateCurrentGroup();
		}
		else if (InputManager.GetButtonDown(InputActions.Previous))
		{
			DeactivateCurrentGroup();
			index--;
			// Wraps backward: with 3 groups, index 0 becomes -1 and is set to 2.
			if (index < 0)
			{
				index = Groups.Length - 1;
			}
			ActivateCurrentGroup();
		}
	}

	private void DeactivateCurrentGroup()
	{
	}

	private void ActivateCurrentGroup()
	{
	}

	private bool HasFocus
	{
		get
		{
			if (ScreenFade.FullscreenMessageVisible)
			{
				return false;
			}
			if (WindowManager.LastWindowClosing != null && !WindowManager.LastWindowClosing.CompletelyClosed)
			{
				return false;
			}
			if (InputManager.ExclusiveFocusHolder != null)
			{
				return false;
			}
			if (window != null)
			{
				if (window.HasFocus)
				{
					return window.CompletelyOpen;
				}
				return false;
			}
			return !WindowManager.AnyWindowOpen;
		}
	}
}
