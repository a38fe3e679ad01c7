/*
 * On Awake, instantiates the scrollbar prefab and wires it to the configured ScrollRect, window
 * and focus group. It also passes the bar's horizontal distance and width and the arrows' top and
 * bottom offsets.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmartScrollbarInitializer : MonoBehaviour
{
	[SerializeField]
	private ScrollRect ScrollRect;

	[SerializeField]
	private SmartScrollbar Prefab;

	[SerializeField]
	private float ScrollDistance = 40f;

	[SerializeField]
	private float ScrollWidth = 8f;

	[SerializeField]
	private float TopDistance = 15f;

	[SerializeField]
	private float BottomDistance = 15f;

	[SerializeField]
	private BaseWindow Window;

	[SerializeField]
	private UIFocusGroup UIGroup;

	private void Reset()
	{
		ScrollRect = GetComponentInChildren<ScrollRect>(true);
		Window = GetComponentInParent<BaseWindow>();
		UIGroup = GetComponentInParent<UIFocusGroup>();
	}

	private void Awake()
	{
		// The instance is created unparented; Initilize moves it under the ScrollRect.
		SmartScrollbar smartScrollbar = Object.Instantiate(Prefab);
		smartScrollbar.Initilize(ScrollRect, Window, UIGroup, ScrollDistance, ScrollWidth, TopDistance, BottomDistance);
	}
}
