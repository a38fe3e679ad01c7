/*
 * Moves an on-screen cursor with the gamepad over a window's buttons and drives those buttons as
 * if a mouse were used. Each frame Update shows the cursor only while the gamepad is in use and
 * the window is focused and fully open. In that case it moves the cursor, raycasts under it to
 * pick a button, and sends pointer enter, exit, down and up events to that button. currentButton
 * carries the hovered button between frames so an exit fires when it changes. The cursor's
 * Animator mirrors the visible, active and pressed states.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GangTortureCursor : MonoBehaviour
{
	private static int IsVisibleHash = Animator.StringToHash("IsVisible");

	private static int IsActiveHash = Animator.StringToHash("IsActive");

	private static int IsPressedHash = Animator.StringToHash("IsPressed");

	[SerializeField]
	private BaseWindow Window;

	[SerializeField]
	private Animator Cursor;

	[SerializeField]
	private float CursorSpeed = 1000f;

	private Canvas canvas;

	private PointerEventData pointerData;

	/// <summary>
	/// Reused on every frame so no new list is allocated; it is cleared before each raycast.
	/// </summary>
	private List<RaycastResult> rayCastResults = new List<RaycastResult>();

	private const float HalfWidth = 960f;

	private const float HalfHeight = 540f;

	private const float CursorHalfSize = 50f;

	private bool isActive;

	private Button currentButton;

	/// <summary>
	/// The Canvas is taken from the root of this hierarchy; its worldCamera converts between screen
	/// and world points for the raycast.
	/// </summary>
	private void OnEnable()
	{
		if (canvas == null)
		{
			canvas = base.transform.root.GetComponent<Canvas>();
		}
		if (pointerData == null)
		{
			pointerData = new PointerEventData(EventSystem.current);
		}
	}

	private void Update()
	{
		bool cursorActive = InputManager.UsingGamepad && Window.HasFocus && Window.CompletelyOpen;
		Cursor.SetBool(IsVisibleHash, cursorActive);
		if (cursorActive)
		{
			MoveCursor();
			CheckObjectsUnderCursor();
			DoInput();
		}
	}

	private void MoveCursor()
	{
		if (InputManager.UsingGamepad)
		{
			Vector3 localPosition = base.transform.localPosition;
			float axisX = InputManager.GetAxis(InputActions.Horizontal);
			float axisY = InputManager.GetAxis(InputActions.Vertical);
			// Unscaled delta keeps the cursor moving while Time.timeScale is zero. At full stick
			// and 60 fps it moves about 16.7 units a frame.
			localPosition.x += axisX * CursorSpeed * Time.unscaledDeltaTime;
			localPosition.y += axisY * CursorSpeed * Time.unscaledDeltaTime;
			// The clamp keeps the 50-unit half cursor inside a 1920x1080 area, so x stays in
			// -910..910 and y in -490..490.
			localPosition.x = Mathf.Clamp(localPosition.x, -HalfWidth + CursorHalfSize, HalfWidth - CursorHalfSize);
			localPosition.y = Mathf.Clamp(localPosition.y, -HalfHeight + CursorHalfSize, HalfHeight - CursorHalfSize);
			base.transform.localPosition = localPosition;
		}
		else
		{
			Vector3 worldPoint = canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
			worldPoint.z = 0f;
			base.transform.position = worldPoint;
		}
	}

	private void CheckObjectsUnderCursor()
	{
		rayCastResults.Clear();
		// The raycast works in screen space, so the cursor's world position is projected back
		// through the canvas camera.
		pointerData.position = canvas.worldCamera.WorldToScreenPoint(base.transform.position);
		EventSystem.current.RaycastAll(pointerData, rayCastResults);
		Button button = null;
		// Stops at the first hit with an interactable Button among its parents; when none
		// qualifies, button keeps the lookup from the last hit.
		for (int i = 0; i < rayCastResults.Count; i++)
		{
			button = rayCastResults[i].gameObject.GetComponentInParent<Button>();
			if (button != null && button.IsInteractable())
			{
				break;
			}
		}
		isActive = button != null;
		if (button != null)
		{
			button.Select();
			button.OnPointerEnter(pointerData);
			EventSystem.current.SetSelectedGameObject(button.gameObject);
		}
		// A different hovered button gets its exit before currentButton is overwritten at the end.
		if (currentButton != null && currentButton != button)
		{
			currentButton.OnPointerExit(pointerData);
		}
		// Leaving all buttons also hides the TortureButton tooltip through Deselect.
		if (currentButton != null && button == null)
		{
			currentButton.OnPointerExit(pointerData);
			TortureButton tortureButton = currentButton.GetComponent<TortureButton>();
			if (tortureButton != null)
			{
				tortureButton.Deselect();
			}
		}
		Cursor.SetBool(IsActiveHash, isActive);
		// Pressed is cleared here so the animation does not stay pressed after the cursor leaves a
		// button.
		if (!isActive)
		{
			Cursor.SetBool(IsPressedHash, value: false);
		}
		currentButton = button;
	}

	private void DoInput()
	{
		// Submit is polled as a held state: every frame it is down sends OnPointerDown, and every
		// frame it is up sends OnPointerUp to the hovered button.
		if (!(currentButton == null))
		{
			if (InputManager.GetButton(InputActions.Submit))
			{
				Cursor.SetBool(IsPressedHash, value: true);
				currentButton.OnPointerDown(pointerData);
			}
			else
			{
				Cursor.SetBool(IsPressedHash, value: false);
				currentButton.OnPointerUp(pointerData);
			}
		}
	}
}
