/*
 * Auto-hiding vertical scrollbar for a ScrollRect. Initilize reparents it under the scroll view,
 * places the bar and arrows, and passes the ScrollRect to the handle. Each Update tracks how long
 * the view has had focus and how long since it last scrolled. It then sizes and places the handle
 * from the content and viewport heights, and fades the bar and arrows by FadeSpeed per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmartScrollbar : MonoBehaviour
{
	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private RectTransform Bar;

	[SerializeField]
	private CanvasGroup BarGroup;

	[SerializeField]
	private RectTransform Handle;

	[SerializeField]
	private SmartScrollHandle ScrollHandle;

	[SerializeField]
	private RectTransform Top;

	[SerializeField]
	private CanvasGroup TopArrow;

	[SerializeField]
	private RectTransform Bottom;

	[SerializeField]
	private CanvasGroup BottomArrow;

	[SerializeField]
	private float FadeSpeed = 2f;

	private ScrollRect scrollRect;

	private BaseWindow window;

	private UIFocusGroup uiGroup;

	private float timeSinceFocus;

	private float timeSinceScroll;

	private const float initialVisibility = 1f;

	private float lastScrollPos;

	private bool canScroll;

	public void Initilize(ScrollRect scroll, BaseWindow window, UIFocusGroup uiGroup, float distance, float width, float topDistance, float bottomDistance)
	{
		scrollRect = scroll;
		this.window = window;
		this.uiGroup = uiGroup;
		base.transform.SetParent(scroll.transform, false);
		base.transform.SetAsLastSibling();
		RectTransform.sizeDelta = Vector2.zero;
		lastScrollPos = scrollRect.verticalNormalizedPosition;
		Bar.sizeDelta = new Vector2(width, Bar.sizeDelta.y);
		Bar.anchoredPosition = new Vector2(distance, Bar.anchoredPosition.y);
		Top.anchoredPosition = new Vector2(0f, topDistance);
		Bottom.anchoredPosition = new Vector2(0f, 0f - bottomDistance);
		ScrollHandle.Initialize(scroll);
	}

	private void OnEnable()
	{
		// Everything starts hidden, and the view returns to the top (1) each time the scrollbar is
		// enabled.
		BarGroup.alpha = 0f;
		TopArrow.alpha = 0f;
		BottomArrow.alpha = 0f;
		if (scrollRect != null)
		{
			scrollRect.verticalNormalizedPosition = 1f;
		}
	}

	private void Update()
	{
		// Focus needs the window, if any, to have focus and be completely open, and the focus
		// group, if any, to have focus.
		bool hasFocus = (window == null || (window.HasFocus && window.CompletelyOpen)) && (uiGroup == null || uiGroup.HasFocus);
		if (hasFocus)
		{
			timeSinceFocus += Time.deltaTime;
		}
		else
		{
			timeSinceFocus = 0f;
		}
		if (scrollRect.verticalNormalizedPosition == lastScrollPos)
		{
			timeSinceScroll += Time.deltaTime;
		}
		else
		{
			timeSinceScroll = 0f;
		}
		UpdateScrollbar();
		float fadeStep = Time.deltaTime * FadeSpeed;
		// The bar fades in for one second after focus is gained or after the last scroll, and
		// stays while the pointer hovers over or drags the handle. It never fades in while the
		// content fits.
		if (canScroll && ((hasFocus && (timeSinceFocus < 1f || timeSinceScroll < 1f)) || ScrollHandle.MouseOver || ScrollHandle.IsDragging))
		{
			BarGroup.alpha += fadeStep;
		}
		else
		{
			BarGroup.alpha -= fadeStep;
		}
		// The top arrow shows unless the view is at the top, and the bottom arrow below shows
		// unless it is at the bottom, within small tolerances.
		if (hasFocus && canScroll && scrollRect.verticalNormalizedPosition < 0.9999f)
		{
			TopArrow.alpha += fadeStep;
		}
		else
		{
			TopArrow.alpha -= fadeStep;
		}
		if (hasFocus && canScroll && scrollRect.verticalNormalizedPosition > 0.0001f)
		{
			BottomArrow.alpha += fadeStep;
		}
		else
		{
			BottomArrow.alpha -= fadeStep;
		}
		lastScrollPos = scrollRect.verticalNormalizedPosition;
	}

	private void UpdateScrollbar()
	{
		float contentHeight = scrollRect.content.rect.height;
		float viewportHeight = scrollRect.viewport.rect.height;
		if (contentHeight <= viewportHeight)
		{
			SetHandle(1f, 0f);
			canScroll = false;
			BarGroup.blocksRaycasts = false;
		}
		else
		{
			canScroll = true;
			// Handle size is the visible fraction; for example, a 300 px viewport over 1200 px of
			// content gives a quarter-height handle.
			float handleSize = viewportHeight / contentHeight;
			SetHandle(handleSize, scrollRect.verticalNormalizedPosition);
			BarGroup.blocksRaycasts = true;
		}
		// A negative position is clamped to 0 except during a drag.
		if (!ScrollHandle.IsDragging && scrollRect.verticalNormalizedPosition < 0f)
		{
			scrollRect.verticalNormalizedPosition = 0f;
		}
	}

	private void SetHandle(float handleSize, float handlePos)
	{
		// During a drag, SmartScrollHandle owns the handle position.
		if (!ScrollHandle.IsDragging)
		{
			float height = RectTransform.rect.height;
			// The handle fills handleSize of the track, and the rest is split below and above it
			// by handlePos. For example, a 400 px track, size 0.25 and position 1 give 300 below
			// and 0 above.
			float handleHeight = height * handleSize;
			float freeHeight = height - handleHeight;
			float spaceBelow = freeHeight * handlePos;
			float spaceAbove = freeHeight - spaceBelow;
			Handle.offsetMin = new Vector2(Handle.offsetMin.x, spaceBelow);
			Handle.offsetMax = new Vector2(Handle.offsetMax.x, 0f - spaceAbove);
		}
	}
}
