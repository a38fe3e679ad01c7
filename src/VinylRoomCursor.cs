/*
 * Provides a virtual cursor for gamepad users. While its focus group has focus and a gamepad is in
 * use, Update moves it with the stick, raycasts the UI under it for an interactable Button,
 * selects and hovers that button, and clicks it on Submit. The animator shows whether the cursor
 * is visible, whether it is over a button, and presses. ForceActive and ForceInactive override the
 * hover state without raycasting, which leaves currentButton unchanged, so Submit still clicks the
 * last hovered button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VinylRoomCursor : MonoBehaviour
{
    [SerializeField]
    private UIFocusGroup FocusGroup;

    [SerializeField]
    private Animator Cursor;

    private Canvas canvas;

    [SerializeField]
    private float CursorSpeed = 1000f;

    private PointerEventData pointerData;
    private bool isActive;

    private List<RaycastResult> rayCastResults = new List<RaycastResult>();

    private Button currentButton;

    /// <summary>
    /// Starts at 1 so the first press is accepted; presses must be at least 0.1 s apart in unscaled
    /// time.
    /// </summary>
    private float timeSinceLastPress = 1f;

    /// <summary>
    /// The cursor's centre is kept 50 units inside each edge of a 1920 by 1080 local area.
    /// </summary>
    const float HalfWidth = 960f;
    const float HalfHeight = 540f;
    const float CursorHalfSize = 50f;

    static int IsVisibleHash = Animator.StringToHash("IsVisible");
    static int IsActiveHash = Animator.StringToHash("IsActive");
    static int PressedHash = Animator.StringToHash("Pressed");

    public bool ForceActive
    {
        get;
        set;
    }

    public bool ForceInactive
    {
        get;
        set;
    }

    void OnEnable()
    {
        // The canvas and pointer data are created once and reused on later enables.
        if (canvas == null)
            canvas = transform.root.GetComponent<Canvas>();
        if (pointerData == null)
            pointerData = new PointerEventData(EventSystem.current);

        Cursor.SetBool(IsVisibleHash, true);
    }

    void Update()
    {
        // The cursor is hidden for mouse users or when the group lacks focus, and then nothing
        // moves or clicks.
        Cursor.SetBool(IsVisibleHash, InputManager.UsingGamepad && FocusGroup.HasFocus);

        if (!FocusGroup.HasFocus || !InputManager.UsingGamepad)
            return;

        if (InputManager.UsingGamepad)
        {
            MoveCursor();
            CheckObjectsUnderCursor();
            DoInput();
        }
    }

    void MoveCursor()
    {
        if (InputManager.UsingGamepad)
        {
            var pos = transform.localPosition;
            var horizontal = InputManager.GetAxis(InputActions.Horizontal);
            var vertical = InputManager.GetAxis(InputActions.Vertical);

            // Unscaled time keeps the speed at CursorSpeed units per second even when time is
            // paused or slowed; by default, full stick for one second moves 1000 units.
            pos.x += horizontal * CursorSpeed * Time.unscaledDeltaTime;
            pos.y += vertical * CursorSpeed * Time.unscaledDeltaTime;

            // Example: x is held between -910 and 910 and y between -490 and 490.
            pos.x = Mathf.Clamp(pos.x, -HalfWidth + CursorHalfSize, HalfWidth - CursorHalfSize);
            pos.y = Mathf.Clamp(pos.y, -HalfHeight + CursorHalfSize, HalfHeight - CursorHalfSize);

            transform.localPosition = pos;
        }
        else
        {
            var pos = canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0f;
            transform.position = pos;
        }
    }

    void CheckObjectsUnderCursor()
    {
        if (ForceActive)
        {
            isActive = true;
            Cursor.SetBool(IsActiveHash, isActive);
            return;
        }
        else if (ForceInactive)
        {
            isActive = false;
            Cursor.SetBool(IsActiveHash, isActive);
            return;
        }

        rayCastResults.Clear();

        // The cursor's world position is converted to screen space because RaycastAll works in
        // screen coordinates.
        pointerData.position = canvas.worldCamera.WorldToScreenPoint(transform.position);
        EventSystem.current.RaycastAll(pointerData, rayCastResults);

        Button newButton = null;

        for (int i = 0; i < rayCastResults.Count; i++)
        {
            // The loop stops at the first hit whose parent chain holds an interactable Button.
            newButton = rayCastResults[i].gameObject.GetComponentInParent<Button>();
            if (newButton != null && newButton.IsInteractable())
                break;
        }

        isActive = newButton != null;

        if (newButton != null)
        {
            // The hovered button is selected and sent pointer enter every frame it stays under the
            // cursor. Pointer exit goes to the previous button only when the button changes.
            newButton.Select();
            newButton.OnPointerEnter(pointerData);
            EventSystem.current.SetSelectedGameObject(newButton.gameObject);
        }

        if (currentButton != null && currentButton != newButton)
        {
            currentButton.OnPointerExit(pointerData);
        }

        Cursor.SetBool(IsActiveHash, isActive);
        currentButton = newButton;
    }

    void DoInput()
    {
        timeSinceLastPress += Time.unscaledDeltaTime;

        if (timeSinceLastPress < 0.1f)
            return;

        if (currentButton == null)
            return;

        if (InputManager.UsingGamepad && InputManager.GetButtonDown(InputActions.Submit))
        {
            Cursor.SetTrigger(PressedHash);
            timeSinceLastPress = 0f;
            // With any window open, the press animation still plays, but no click is sent.
            if (!WindowManager.AnyWindowOpen)
                currentButton.OnPointerClick(pointerData);
        }
        
    }
}
