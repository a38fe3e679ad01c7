/*
 * The base for list entries: it turns EventSystem pointer and selection callbacks into overridable
 * methods. Hovering an interactable entry selects it and leaving it deselects it. It expects a
 * Selectable on the same object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ListUIItem : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IPointerClickHandler, ISelectHandler, IDeselectHandler
{
	private Selectable selectable;

	/// <summary>
	/// True when the Selectable is a Button. Clicks then arrive through onClick, and the
	/// pointer-click handler skips them so OnClick does not fire twice.
	/// </summary>
	private bool ignoreOnPointerClick;

	public bool IsSelected
	{
		get
		{
			return EventSystem.current.currentSelectedGameObject == base.gameObject;
		}
		set
		{
			// Only calls SetSelectedGameObject when the selection actually changes.
			if (IsSelected != value)
			{
				if (value)
				{
					EventSystem.current.SetSelectedGameObject(base.gameObject);
				}
				else
				{
					EventSystem.current.SetSelectedGameObject(null);
				}
			}
		}
	}

	public bool IsInteractable
	{
		get
		{
			return selectable.interactable;
		}
		set
		{
			selectable.interactable = value;
		}
	}

	public void Select()
	{
		EventSystem.current.SetSelectedGameObject(base.gameObject);
	}

	public void Deselect()
	{
		if (IsSelected)
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
		// Sent even when the object was not selected, so the Selectable always drops its selected
		// visual state.
		selectable.OnDeselect(new BaseEventData(EventSystem.current));
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		OnPointerEnter();
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		OnPointerExit();
	}

	void ISelectHandler.OnSelect(BaseEventData eventData)
	{
		OnSelect();
	}

	void IDeselectHandler.OnDeselect(BaseEventData eventData)
	{
		OnDeselect();
	}

	protected virtual void OnClick()
	{
	}

	protected virtual void OnPointerEnter()
	{
		if (selectable.interactable)
		{
			IsSelected = true;
		}
	}

	protected virtual void OnPointerExit()
	{
		if (selectable.interactable)
		{
			IsSelected = false;
		}
	}

	protected virtual void OnSelect()
	{
	}

	protected virtual void OnDeselect()
	{
	}

	protected virtual void Awake()
	{
		selectable = GetComponent<Selectable>();
		Button button = selectable as Button;
		if (button != null)
		{
			button.onClick.AddListener(OnClick);
			ignoreOnPointerClick = true;
		}
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if (!ignoreOnPointerClick && selectable.interactable)
		{
			OnClick();
		}
	}
}
