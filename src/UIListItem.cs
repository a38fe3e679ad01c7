/*
 * List entry that wraps a Button so pointer hover and event-system selection behave alike.
 * Entering selects it and calls OnHighlight, and leaving deselects it and calls OnDehighlighted;
 * the virtual hooks are left empty for subclasses.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIListItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
	#region Fields

	[SerializeField] private Button Button = null;

	private BaseEventData eventData = null;

	#endregion

	#region Public Properties

	public bool Interactable
	{
		get { return Button.interactable; }
		set { Button.interactable = value; }
	}

	#endregion
	
	#region Public Methods

	public void Select()
	{
		// Select returns early when this object is already selected. Otherwise it makes the Button
		// selected and also calls the Button's own OnSelect so its visual state changes.
		if (EventSystem.current.currentSelectedGameObject == gameObject)
			return;

		// SetSelectedGameObject is skipped while the event system is already in the middle of a
		// selection change.
		if (!EventSystem.current.alreadySelecting)
			EventSystem.current.SetSelectedGameObject(Button.gameObject);

		// One BaseEventData is created on first use and reused for every select and deselect call.
		if (eventData == null)
			eventData = new BaseEventData(EventSystem.current);

		Button.OnSelect(eventData);
  }

	public void Deselect()
	{
		if (EventSystem.current.currentSelectedGameObject != gameObject)
			return;

		if (!EventSystem.current.alreadySelecting)
			EventSystem.current.SetSelectedGameObject(null);

		if (eventData == null)
			eventData = new BaseEventData(EventSystem.current);

		Button.OnDeselect(eventData);
	}

	public void Click()
	{
		Button.onClick.Invoke();
	}
	#endregion

	#region Protected Methods

	protected virtual void Reset()
	{
		Button = GetComponent<Button>();
		ConnectClick();
	}

	[ContextMenu("Connect click event")]
	private void ConnectClick()
	{
		if (Button == null)
			Button = GetComponent<Button>();
	}

	protected virtual void OnClick()
	{ }

	protected virtual void OnHighlight()
	{ }

	protected virtual void OnDehighlighted()
	{ }
	#endregion

	#region IPointerEnterHandler

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		// A missing or non-interactable button makes the item ignore pointer and selection events.
		if (Button == null || !Button.interactable)
			return;

		Select();
		OnHighlight();
	}
	#endregion

	#region IPointerExitHandler

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		if (Button == null || !Button.interactable)
			return;

		Deselect();
		OnDehighlighted();
	}
	#endregion

	#region ISelectHandler

	void ISelectHandler.OnSelect(BaseEventData eventData)
	{
		if (Button == null || !Button.interactable)
			return;

		OnHighlight();
	}
	#endregion

	#region IDeselectHandler

	void IDeselectHandler.OnDeselect(BaseEventData eventData)
	{
		if (Button == null || !Button.interactable)
			return;

		OnDehighlighted();
	}
	#endregion

}
