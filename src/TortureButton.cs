/*
 * One torture choice on a location. The manager's Initialize gives it a TortureOption and a use
 * callback, and Enable and Disable toggle its Button. The tooltip follows pointer hover and
 * selection. Entering or selecting this button asks the manager to deselect the others, so one
 * tooltip shows at a time. OnDisable wipes the option, which makes IsInitialized false.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TortureButton : MonoBehaviour, ISelectHandler, IEventSystemHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
	private static int isVisible = Animator.StringToHash("IsVisible");

	[SerializeField]
	private GangTortureTypes tortureType;

	[SerializeField]
	private Animator Tooltip;

	[SerializeField]
	private TextMeshProUGUI Title;

	[SerializeField]
	private TextMeshProUGUI Description;

	[SerializeField]
	private Button Button;

	/// <summary>
	/// Null until Initialize runs and again after OnDisable; IsInitialized reads it.
	/// </summary>
	private TortureOption torture;

	private TortureButtonManager buttonManager;

	private Action<TortureOption> useCallback;

	/// <summary>
	/// Lets Enable show the tooltip again if the pointer was already over the button while it was
	/// disabled.
	/// </summary>
	private bool pointerInside;

	public GangTortureTypes TortureType
	{
		get
		{
			return tortureType;
		}
	}

	public bool Interactable
	{
		get
		{
			return Button.interactable;
		}
	}

	public bool IsInitialized
	{
		get
		{
			return torture != null;
		}
	}

	public void Initialize(TortureOption torture, TortureButtonManager buttonManager, Action<TortureOption> useCallback)
	{
		this.useCallback = useCallback;
		this.buttonManager = buttonManager;
		this.torture = torture;
		Title.text = torture.Title;
		Description.text = torture.Description;
		base.gameObject.SetActive(value: true);
	}

	public void Use()
	{
		useCallback(torture);
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
	}

	public void Enable()
	{
		Button.interactable = true;
		if (pointerInside)
		{
			Tooltip.SetBool(isVisible, value: true);
		}
	}

	public void Disable()
	{
		Button.interactable = false;
		Tooltip.SetBool(isVisible, value: false);
	}

	/// <summary>
	/// Only an interactable button changes state; Button.OnSelect(null) applies the selected
	/// visual.
	/// </summary>
	public void Select()
	{
		if (Button.interactable)
		{
			Button.OnSelect(null);
			Tooltip.SetBool(isVisible, Button.interactable);
		}
	}

	public void Click()
	{
		Button.OnPointerClick(new PointerEventData(EventSystem.current));
	}

	public void Deselect()
	{
		if (Button.interactable)
		{
			Button.OnDeselect(null);
			Tooltip.SetBool(isVisible, value: false);
		}
	}

	private void Reset()
	{
		Button = GetComponent<Button>();
	}

	private void Awake()
	{
		Button.interactable = false;
	}

	/// <summary>
	/// Clearing torture makes IsInitialized false, so the manager skips hidden buttons.
	/// </summary>
	private void OnDisable()
	{
		torture = null;
		useCallback = null;
		Button.interactable = false;
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		pointerInside = true;
		if (Button.interactable)
		{
			Tooltip.SetBool(isVisible, value: true);
			// Deselects the other options through the manager so only this tooltip stays visible.
			buttonManager.DeselectOtherOptions(this);
		}
	}

	void ISelectHandler.OnSelect(BaseEventData eventData)
	{
		if (Button.interactable)
		{
			Tooltip.SetBool(isVisible, value: true);
			buttonManager.DeselectOtherOptions(this);
		}
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		// Deselect runs before pointerInside is cleared, and it does nothing on a disabled button.
		Deselect();
		pointerInside = false;
	}

	void IDeselectHandler.OnDeselect(BaseEventData eventData)
	{
		GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
		// The tooltip hides unless the new selection is this button or a descendant within four
		// levels of it.
		if (!(currentSelectedGameObject != null) || (!(currentSelectedGameObject == base.gameObject) && !IsChildObject(currentSelectedGameObject.transform, 4)))
		{
			Tooltip.SetBool(isVisible, value: false);
		}
	}

	/// <summary>
	/// Walks up at most depth parents; with depth 4 it is true when this transform is one of t's
	/// first four ancestors.
	/// </summary>
	private bool IsChildObject(Transform t, int depth)
	{
		if (depth <= 0)
		{
			return false;
		}
		Transform parent = t.parent;
		if (parent == null)
		{
			return false;
		}
		if (parent == base.transform)
		{
			return true;
		}
		return IsChildObject(parent, --depth);
	}
}
