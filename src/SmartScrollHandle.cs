/*
 * Draggable handle for SmartScrollbar. On drag start it records the pointer's offset from the
 * handle. Each later drag event moves the handle vertically within the Parent track and writes the
 * matching normalized position to the ScrollRect. MouseOver and IsDragging let the scrollbar stay
 * visible and stop repositioning the handle. Initialize must supply the ScrollRect before any
 * drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SmartScrollHandle : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private RectTransform Parent;

	private ScrollRect scroll;

	private Camera dragCamera;

	private float dragOffset;

	private const float designHeight = 1080f;

	private const float designAspectRatio = 1.7777778f;

	public bool MouseOver { get; private set; }

	public bool IsDragging { get; private set; }

	public void Initialize(ScrollRect scroll)
	{
		this.scroll = scroll;
	}

	void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
	{
		IsDragging = true;
		dragCamera = eventData.pressEventCamera;
		Vector3 mousePosition = Input.mousePosition;
		// Maps the mouse's pixel y to a value from -orthographicSize at the bottom of the screen
		// to +orthographicSize at the top.
		float mouseY = (mousePosition.y / (float)dragCamera.pixelHeight * 2f - 1f) * dragCamera.orthographicSize;
		float handleY = base.transform.position.y;
		dragOffset = mouseY - handleY;
	}

	void IDragHandler.OnDrag(PointerEventData eventData)
	{
		if (IsDragging)
		{
			UpdateScroll();
		}
	}

	void IEndDragHandler.OnEndDrag(PointerEventData eventData)
	{
		IsDragging = false;
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		MouseOver = true;
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		MouseOver = false;
	}

	private void UpdateScroll()
	{
		Vector3 mousePosition = Input.mousePosition;
		float orthographicSize = dragCamera.orthographicSize;
		// aspectMargin shrinks the world travel on screens narrower than 16:9; at 16:9 or wider it
		// is 0.
		float aspectMargin = orthographicSize * Mathf.Clamp01(designAspectRatio - dragCamera.aspect) / designAspectRatio;
		float handleY = (mousePosition.y / (float)dragCamera.pixelHeight * 2f - 1f) * orthographicSize;
		handleY -= dragOffset;
		float trackCenterY = Parent.position.y;
		float trackHeight = Parent.rect.height;
		float handleHeight = RectTransform.rect.height;
		float freeHeight = trackHeight - handleHeight;
		// Scales the track's free pixel height by the 1080-pixel design height into world units,
		// giving half the handle's travel. For example, 540 free pixels with an orthographic size
		// of 5 give a halfTravel of 2.5.
		float halfTravel = freeHeight / designHeight * (orthographicSize - aspectMargin);
		handleY = Mathf.Clamp(handleY, trackCenterY - halfTravel, trackCenterY + halfTravel);
		Vector3 position = base.transform.position;
		position.y = handleY;
		base.transform.position = position;
		// Maps the handle's offset from the track center, -halfTravel..+halfTravel, to a scroll position of
		// 0..1.
		scroll.verticalNormalizedPosition = ((handleY - trackCenterY) / halfTravel + 1f) * 0.5f;
	}
}
