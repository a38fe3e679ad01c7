/*
 * Drives a hold-to-open command menu on the tactics screen. Pressing the button asks WindowManager
 * for focus and shows the menu through the animator. Releasing it either picks the Map or Retreat
 * command under the pointer or hides the menu. The holding and selected flags tie these steps
 * together, so a command is accepted only between a press and its release, and only once per
 * press. While the menu is open with the mouse, Update raycasts under the cursor each frame to
 * highlight the hovered button, and every closing path goes through Hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CommandCenterButton : PriorityFocusGroup, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField] private Canvas Canvas = null;
	[SerializeField] private Animator Animator = null;
    [SerializeField] private Button FirstItem = null;
	[SerializeField] private TacticsScreenUI TacticsUI = null;
	[SerializeField] private Button MapButton = null;
	[SerializeField] private Button RetreatButton = null;
	[SerializeField] private UIGroupNavigation Navigation = null;
	
	/// <summary>
	/// True from an accepted press until release or a modal interruption; OnCommandSelected ignores
	/// input while it is false.
	/// </summary>
	private bool holding = false;
	/// <summary>
	/// Set by the first command of a press, so a second release or click during the 0.2 s hide
	/// delay does nothing.
	/// </summary>
	private bool selected = false;
	private PointerEventData pointerData = null;
	private float timeSinceOpen = 0.0f;
	/// <summary>
	/// Reused every frame and cleared after the scan, so raycasting allocates no new list.
	/// </summary>
	private List<RaycastResult> rayCastResults = new List<RaycastResult>();
	/// <summary>
	/// Remembers which button got OnSelect from hovering, so it can be deselected when the cursor
	/// moves to the other one.
	/// </summary>
	private Button previousHighlightedButton = null;

    private static int IsVisibleHash = Animator.StringToHash("IsVisible");


	public override UIElementPriority Priority
	{
		get { return UIElementPriority.Default; }
	}

	public bool IsVisible { get; private set; }

	public void OnButtonDown()
	{
		if (TacticsUI.Battle.IsTutorialLevel)
			return;
		if (TacticsUI.ModalUIExceptCommandCenterVisible)
		{
			holding = false;
			selected = false;
			return;
		}

		// Focus is requested before HasFocus is checked; if another group holds focus, the menu is
		// hidden instead of shown.
		WindowManager.OnFocusGroupOpened(this);

		if (!HasFocus)
		{
			Hide();
			return;
		}

        InputManager.CurrentMapCategory = InputMapCategories.Default;
        holding = true;
        selected = false;
		IsVisible = true;
        Animator.SetBool(IsVisibleHash, true);
		// Selecting the first item gives gamepad navigation a starting point.
		EventSystem.current.SetSelectedGameObject(FirstItem.gameObject);
		Navigation.SetDirty();
	}
	
	public void OnButtonUp()
	{
		if(TacticsUI.ModalUIExceptCommandCenterVisible)
		{
			WindowManager.OnFocusGroupClosed(this);
			holding = false;
			selected = false;
			return;
		}
		holding = false;
		selected = false;
		Hide();
	}

	public void OnCommandSelected(int index)
	{
		if(TacticsUI.ModalUIExceptCommandCenterVisible)
		{
			holding = false;
			selected = false;
			return;
		}
		if (!holding || selected)
			return;
		selected = true;
		// Index 0 opens the map and 2 retreats; any other value, 1 included, throws. OnPointerUp
		// only passes 0 or 2.
		switch (index)
		{
			case 0:
				ShowMap();
				break;

			case 2:
				Retreat();
				break;

			default:
				throw new Exception("Invalid command center index: " + index);
		}
		// Hide runs 0.2 s later, so the selection is visible before the menu closes.
		this.InvokeAction(Hide, .2f);
	}

	private void ShowMap()
	{
        InputManager.CurrentMapCategory = InputMapCategories.Default;

        // Both screens run with the Default input map and set it back to Tactics in their close
        // callback.
        if (GameManager.State.Tactics.IsAssault)
            AssaultMapScreen.Instance.Show(() => { InputManager.CurrentMapCategory = InputMapCategories.Tactics; });
        else
            TacticsClueScreen.Instance.Show(TacticsDatabase.Instance[GameManager.State.Tactics.Id], false, () => { InputManager.CurrentMapCategory = InputMapCategories.Tactics; });
    }
	
	private void Retreat()
	{
        TacticsUI.Battle.Retreat();
        this.InvokeAction(() =>
        {
            // The button is disabled half a second after the retreat starts.
            RetreatButton.interactable = false;
        }, .5f);
	}

	private void Hide()
	{
		WindowManager.OnFocusGroupClosed(this);
		IsVisible = false;
		Animator.SetBool(IsVisibleHash, false);
		// While another modal window is open, the selection and the input map are left to that
		// window.
		if (!TacticsUI.ModalUIExceptCommandCenterVisible)
		{
			EventSystem.current.SetSelectedGameObject(null);
            InputManager.CurrentMapCategory = InputMapCategories.Tactics;
        }		
	}

	private void Start()
	{
		// Map is unavailable when no tactics id is set or the id is "policestation" in any letter
		// case.
		MapButton.interactable = GameManager.State.Tactics.Id != null && GameManager.State.Tactics.Id.ToLower() != "policestation";
	}

    private void OnDestroy()
	{
		WindowManager.OnFocusGroupClosed(this);
	}
	
	private void Update()
	{
		// Losing focus to another group closes the menu on the next frame.
		if (!HasFocus)
		{
			Hide();
			return;
		}

		// Hover highlighting is mouse-only; the timer restarts so each opening waits another 0.5 s
		// before hovering counts.
		if (InputManager.UsingGamepad || !IsVisible)
		{
			timeSinceOpen = 0.0f;
			return;
		}

		timeSinceOpen += Time.deltaTime;

		if (timeSinceOpen < 0.5f)
		{
			return;
		}

		if(pointerData == null)
			pointerData = new PointerEventData(EventSystem.current);
		
		pointerData.position = Input.mousePosition;
		EventSystem.current.RaycastAll(pointerData, rayCastResults);

		// A hit counts when its parent is the button, so hits on a button's child graphics
		// highlight it; if both buttons match, the later hit is selected last.
		for (int i = 0; i < rayCastResults.Count; ++i)
		{
			var go = rayCastResults[i].gameObject;
			var parent = go.transform.parent;

			if (parent == MapButton.transform)
			{
				HighlightButton(MapButton);
			}
			else if (parent == RetreatButton.transform)
			{
				HighlightButton(RetreatButton);
			}
		}

		rayCastResults.Clear();
    }

	private void HighlightButton(Button button)
	{
		if (previousHighlightedButton != null && previousHighlightedButton != button)
		{
			previousHighlightedButton.OnDeselect(pointerData);
			previousHighlightedButton = null;
		}

		// A disabled button is not highlighted, though a different previous highlight has already
		// been cleared.
		if (!button.IsInteractable())
			return;

		button.OnSelect(pointerData);
		previousHighlightedButton = button;
	}

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
	{
		OnButtonDown();
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
	{
		// The command comes from what is under the pointer at release: an interactable Map or
		// Retreat child chooses it, anywhere else just closes the menu.
		var go = eventData.pointerCurrentRaycast.gameObject;
		if (go != null)
		{
			var parent = go.transform.parent;
			if (parent != null)
			{
				if (parent == MapButton.transform && MapButton.IsInteractable())
				{
					OnCommandSelected(0);
					return;
				}
				else if (parent == RetreatButton.transform && RetreatButton.IsInteractable())
				{
					OnCommandSelected(2);
					return;
				}
			}
		}

		OnButtonUp();
	}
}
