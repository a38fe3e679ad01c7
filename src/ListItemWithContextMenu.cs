using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A list entry whose click opens its own context menu and temporarily disables every other
/// interactable entry under the same parent. While the menu is open, the entry keeps its hover look
/// and watches for Cancel, clicks and scrolling. Cancel, a scroll, a click outside the menu or a
/// chosen menu entry all lead to DeactivateMenu. DeactivateMenu hides the menu, re-enables the
/// entries it disabled and marks the enclosing navigation group dirty. A click on one of the
/// disabled entries closes this menu and forwards the click to that entry.
/// </summary>
public class ListItemWithContextMenu : ListUIItem
{
	private static int isActivatedHandle = Animator.StringToHash("IsActivated");

	[SerializeField]
	private Animator ButtonAnimator;

	[SerializeField]
	private Button Button;

	[SerializeField]
	private ListItemContextMenu ContextMenu;

	[SerializeField]
	private UnityEvent OnMenuOpen;

	private bool menuActivated;

	/// <summary>
	/// Set on entries that were just re-enabled. Their Update only resets it while their own menu
	/// is open, so the first mouse click in that state is skipped.
	/// </summary>
	private bool justEnabled;

	private PointerEventData rayCastPointer;

	/// <summary>
	/// Exactly the entries this item disabled, so DeactivateMenu re-enables only those.
	/// </summary>
	private List<ListItemWithContextMenu> deactivatedItems = new List<ListItemWithContextMenu>();

	/// <summary>
	/// Reused for every raycast to avoid allocating a new list each click.
	/// </summary>
	private List<RaycastResult> raycastResults = new List<RaycastResult>(10);

	public bool IgnoreClick { get; set; }

	protected override void Awake()
	{
		base.Awake();
		ScrollRect componentInParent = base.transform.GetComponentInParent<ScrollRect>();
		if (componentInParent != null)
		{
			componentInParent.onValueChanged.AddListener(OnScroll);
		}
	}

	protected override void OnClick()
	{
		if (!menuActivated && !ContextMenu.IsVisisble && !IgnoreClick)
		{
			menuActivated = true;
			ContextMenu.gameObject.SetActive(true);
			ContextMenu.Show();
			OnMenuOpen.Invoke();
			if (ButtonAnimator != null)
			{
				ButtonAnimator.SetBool(isActivatedHandle, value: true);
			}
			deactivatedItems.Clear();
			// Searches the parent's whole subtree, so nested entries are disabled too. Entries
			// that were already non-interactable are left alone and not recorded.
			ListItemWithContextMenu[] componentsInChildren = base.transform.parent.GetComponentsInChildren<ListItemWithContextMenu>();
			foreach (ListItemWithContextMenu listItemWithContextMenu in componentsInChildren)
			{
				if (listItemWithContextMenu != this && listItemWithContextMenu.Button.interactable)
				{
					listItemWithContextMenu.DisbleItem();
					deactivatedItems.Add(listItemWithContextMenu);
				}
			}
			// Forces the hover look on this entry while its menu is open.
			Button.OnPointerEnter(new PointerEventData(EventSystem.current));
		}
	}

	internal void OnItemSelected()
	{
		DeactivateMenu();
		if (base.gameObject.activeInHierarchy && Button.interactable)
		{
			Button.Select();
		}
	}

	/// <summary>
	/// While a menu is open, hover no longer changes selection.
	/// </summary>
	protected override void OnPointerEnter()
	{
		if (!menuActivated)
		{
			if (ContextMenu.IsVisisble)
			{
				return;
			}
			base.OnPointerEnter();
		}
	}

	protected override void OnPointerExit()
	{
		// Re-sends pointer enter instead of exit, so the highlight stays while the menu is open.
		if (menuActivated || ContextMenu.IsVisisble)
		{
			GetComponent<Button>().OnPointerEnter(new PointerEventData(EventSystem.current));
		}
		else
		{
			base.OnPointerExit();
		}
	}

	private void OnScroll(Vector2 value)
	{
		if (menuActivated)
		{
			DeactivateMenu();
		}
	}

	private void DisbleItem()
	{
		Button.interactable = false;
	}

	private void EnabledItem()
	{
		Button.interactable = true;
		justEnabled = true;
	}

	private void Update()
	{
		if (!menuActivated || !ContextMenu.IsVisisble)
		{
			return;
		}
		if (InputManager.GetButtonDown(InputActions.Cancel))
		{
			DeactivateMenu();
			IsSelected = true;
		}
		// When this closes the menu and forwards the click, the other entry opens its menu in this
		// same frame. Its justEnabled flag keeps its own Update from treating the same mouse-down
		// as an outside click.
		if (Input.GetMouseButtonDown(0) && !justEnabled)
		{
			ListItemWithContextMenu itemUnderMouse = GetItemUnderMouse();
			if (itemUnderMouse != this)
			{
				DeactivateMenu();
				if (itemUnderMouse != null)
				{
					itemUnderMouse.OnClick();
				}
				else if ((bool)GetItemUnderMouse())
				{
					GetItemUnderMouse().OnClick();
				}
			}
		}
		justEnabled = false;
	}

	/// <summary>
	/// Clears the deactivated list after re-enabling, so a later open starts from an empty set.
	/// </summary>
	private void DeactivateMenu()
	{
		menuActivated = false;
		if (ButtonAnimator != null)
		{
			ButtonAnimator.SetBool(isActivatedHandle, value: false);
		}
		ContextMenu.Hide();
		foreach (ListItemWithContextMenu deactivatedItem in deactivatedItems)
		{
			deactivatedItem.EnabledItem();
			deactivatedItem.Button.OnPointerExit(new PointerEventData(EventSystem.current));
		}
		deactivatedItems.Clear();
		UIGroupNavigation componentInParent = GetComponentInParent<UIGroupNavigation>();
		if (componentInParent != null)
		{
			componentInParent.SetDirty();
		}
	}

	/// <summary>
	/// Returns this entry when the hit is inside its own context menu, or a disabled entry when one
	/// is hit, and otherwise null. The first matching raycast result decides.
	/// </summary>
	private ListItemWithContextMenu GetItemUnderMouse()
	{
		if (rayCastPointer == null)
		{
			rayCastPointer = new PointerEventData(EventSystem.current);
		}
		rayCastPointer.position = Input.mousePosition;
		raycastResults.Clear();
		EventSystem.current.RaycastAll(rayCastPointer, raycastResults);
		foreach (RaycastResult raycastResult in raycastResults)
		{
			ListItemContextMenu componentInParent = raycastResult.gameObject.GetComponentInParent<ListItemContextMenu>();
			if (componentInParent == ContextMenu)
			{
				return this;
			}
			ListItemWithContextMenu componentInParent2 = raycastResult.gameObject.GetComponentInParent<ListItemWithContextMenu>();
			if (componentInParent2 != null && deactivatedItems.Contains(componentInParent2))
			{
				return componentInParent2;
			}
		}
		return null;
	}

	/// <summary>
	/// Walks up the parents recursively and returns true when g is this object or any descendant of
	/// it.
	/// </summary>
	private bool IsThisObjectHierarchy(GameObject g)
	{
		if (g == base.gameObject)
		{
			return true;
		}
		if (g.transform.parent != null)
		{
			return IsThisObjectHierarchy(g.transform.parent.gameObject);
		}
		return false;
	}

	/// <summary>
	/// Editor Reset hook that fills both references from components on the same object.
	/// </summary>
	private void Reset()
	{
		ButtonAnimator = GetComponent<Animator>();
		Button = GetComponent<Button>();
	}
}
