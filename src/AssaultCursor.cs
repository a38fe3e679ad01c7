/*
 * Drives a gamepad cursor for the assault screen. Each frame, while a gamepad is in use and the
 * screen is focused and fully open, it moves the cursor, raycasts the UI beneath it and turns
 * Submit into a click. The cursor eases toward any blueprint entry within 100 units and grows
 * while snapped. The hovered button is tracked across frames so that it receives enter and exit
 * events.
 */
using TMPro;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal class AssaultCursor : MonoBehaviour
{
	private void OnEnable()
	{
		// The canvas is taken from the root transform, and both it and the pointer data are
		// created once on the first enable.
		if (this.canvas == null)
		{
			this.canvas = base.transform.root.GetComponent<Canvas>();
		}
		if (this.pointerData == null)
		{
			this.pointerData = new PointerEventData(EventSystem.current);
		}
	}

	private void Update()
	{
		bool flag = InputManager.UsingGamepad && this.AssaultScreen.HasFocus && this.AssaultScreen.CompletelyOpen;
		this.Cursor.SetBool(AssaultCursor.IsVisibleHash, flag);
		if (!flag)
		{
			return;
		}
		this.MoveCursor();
		this.CheckObjectsUnderCursor();
		this.DoInput();
	}

	private void MoveCursor()
	{
		if (InputManager.UsingGamepad)
		{
			float axis = InputManager.GetAxis(InputActions.Horizontal);
			float num = InputManager.GetAxis(InputActions.Vertical);
			// Movement is stick value times speed times unscaled delta, so it ignores time scale;
			// at speed 1000 and full deflection the cursor moves 1000 units per second.
			this.position.x = this.position.x + axis * this.CursorSpeed * Time.unscaledDeltaTime;
			this.position.y = this.position.y + num * this.CursorSpeed * Time.unscaledDeltaTime;
			// The limits are the 960 by 540 half extents minus the 50-unit cursor half size: 960 -
			// 50 = 910 and 540 - 50 = 490.
			this.position.x = Mathf.Clamp(this.position.x, -910f, 910f);
			this.position.y = Mathf.Clamp(this.position.y, -490f, 490f);
			Vector3 vector = this.position;
			AssaultScreen assaultScreen = this.AssaultScreen as AssaultScreen;
			if (assaultScreen != null)
			{
				AssaultEntryButton[] entries = assaultScreen.Blueprint.Entries;
				Transform transform = null;
				// The last entry in range, in array order, wins, not the nearest one.
				for (int i = 0; i < entries.Length; i++)
				{
					Transform transform2 = entries[i].transform;
					if (Vector2.Distance(this.position, transform2.localPosition) < AssaultCursor.snappingDistance)
					{
						transform = transform2;
					}
				}
				vector = this.SnappingToEntry(vector, transform);
			}
			base.transform.localPosition = vector;
		}
		else
		{
			this.position = this.canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
			this.position.z = 0f;
			this.position = base.transform.worldToLocalMatrix * this.position;
			this.position.z = 0f;
		}
	}

	private Vector3 SnappingToEntry(Vector3 position, Transform entry)
	{
		if (entry != null)
		{
			// The snap amount rises or falls by 4 per second, so a full snap in or out takes 0.25
			// seconds; the last target is kept so the cursor eases away from it.
			this.snapAmount = Mathf.Clamp01(this.snapAmount + Time.unscaledDeltaTime * 4f);
			this.lastSnapPosition = entry.localPosition;
		}
		else
		{
			this.snapAmount = Mathf.Clamp01(this.snapAmount - Time.unscaledDeltaTime * 4f);
		}
		// For example, a snapAmount of 0.5 places the cursor halfway between the stick position
		// and the entry, at scale 1.3.
		Vector2 b = Vector2.Lerp(position, this.lastSnapPosition, this.snapAmount);
		base.transform.localScale = Vector3.Lerp(Vector3.one, this.snappedSize, this.snapAmount);
		return b;
	}

	private Vector3 EaseInCubic(Vector3 start, Vector3 end, float value)
	{
		end -= start;
		return end * value * value * value + start;
	}

	private void CheckObjectsUnderCursor()
	{
		this.rayCastResults.Clear();
		this.pointerData.position = this.canvas.worldCamera.WorldToScreenPoint(base.transform.position);
		EventSystem.current.RaycastAll(this.pointerData, this.rayCastResults);
		Button button = null;
		for (int i = 0; i < this.rayCastResults.Count; i++)
		{
			// The loop stops at an interactable button, and a button carrying a MapPin counts as
			// no button.
			button = this.rayCastResults[i].gameObject.GetComponentInParent<Button>();
			if (button != null && button.gameObject.GetComponent<MapPin>() != null)
			{
				button = null;
			}
			if (button != null && button.IsInteractable())
			{
				break;
			}
		}
		this.isActive = (button != null);
		if (button != null)
		{
			button.Select();
			button.OnPointerEnter(this.pointerData);
			EventSystem.current.SetSelectedGameObject(button.gameObject);
		}
		// The previous button gets a pointer exit only when the hovered button has changed.
		if (this.currentButton != null && this.currentButton != button)
		{
			this.currentButton.OnPointerExit(this.pointerData);
		}
		this.Cursor.SetBool(AssaultCursor.IsActiveHash, this.isActive);
		this.currentButton = button;
	}

	private void DoInput()
	{
		// Presses are limited to one per 0.1 seconds; the timer starts at 1 so the first press is
		// accepted.
		this.timeSinceLastPress += Time.unscaledDeltaTime;
		if (this.timeSinceLastPress < 0.1f)
		{
			return;
		}
		if (this.currentButton == null)
		{
			return;
		}
		if (InputManager.UsingGamepad && InputManager.GetButtonDown(InputActions.Submit))
		{
			this.Cursor.SetTrigger(AssaultCursor.PressedHash);
			this.timeSinceLastPress = 0f;
			this.currentButton.OnPointerClick(this.pointerData);
		}
	}

	private static int IsVisibleHash = Animator.StringToHash("IsVisible");

	private static int IsActiveHash = Animator.StringToHash("IsActive");

	private static int PressedHash = Animator.StringToHash("Pressed");

	[SerializeField]
	private BaseWindow AssaultScreen;

	[SerializeField]
	private Animator Cursor;

	[SerializeField]
	private float CursorSpeed = 1000f;

	private Canvas canvas;

	private List<RaycastResult> rayCastResults = new List<RaycastResult>();

	private PointerEventData pointerData;

	private Vector3 position;

	private const float HalfWidth = 960f;

	private const float HalfHeight = 540f;

	private const float CursorHalfSize = 50f;

	private readonly Vector3 snappedSize = new Vector3(1.6f, 1.6f, 1.6f);

	private const float snappingDistance = 100f;

	private float snapAmount;

	private Vector3 lastSnapPosition;

	private const float snapSpeed = 4f;

	private bool isActive;

	private Button currentButton;

	private float timeSinceLastPress = 1f;
}
