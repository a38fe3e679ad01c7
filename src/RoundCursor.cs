/*
 * Drives an on-screen cursor sprite within a focus group. Each frame, while the group lacks focus
 * or the screen is fading, it hides the sprite and calls CustomCursor.FadeIn; otherwise it calls
 * FadeOut. With the mouse in use rather than a gamepad, the sprite follows the mouse, sets its
 * active state from a raycast for Buttons and plays a press animation on clicks. ForceActive and
 * ForceInactive override the raycast.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoundCursor : MonoBehaviour
{
    [SerializeField]
    private UIFocusGroup FocusGroup;

    [SerializeField]
    private Animator Cursor;

    public bool ForceActive { get; set; }
    public bool ForceInactive { get; set; }

    private Canvas canvas;
    private PointerEventData pointerData;
    private bool isActive;
    private bool canBeShown = true;

    private List<RaycastResult> rayCastResults = new List<RaycastResult>();

    private static int IsVisibleHash = Animator.StringToHash("IsVisible");
    private static int IsActiveHash = Animator.StringToHash("IsActive");
    private static int PressedHash = Animator.StringToHash("Pressed");

    private float timeSinceLastPress = 1;

    public bool CanBeShown
    {
        get { return canBeShown; }
        set
        {
            canBeShown = value;
        }
    }

    private void OnEnable()
    {
        if (canvas == null)
        {
            // The canvas on the root supplies the camera for both screen-to-world and
            // world-to-screen conversion.
            canvas = transform.root.GetComponent<Canvas>();
        }

        if (pointerData == null)
        {
            // One PointerEventData is reused for every raycast.
            pointerData = new PointerEventData(EventSystem.current);
        }

        Cursor.SetBool(IsVisibleHash, true);
    }

    private void Update()
    {
        if (!FocusGroup.HasFocus || ScreenFade.IsFading)
        {
            Cursor.SetBool(IsVisibleHash, false);
            CustomCursor.FadeIn();
            return;
        }
        else
        {
            CustomCursor.FadeOut();
        }

        // CanBeShown hides the sprite after the custom-cursor fade-out has already been requested.
        if (!CanBeShown)
        {
            Cursor.SetBool(IsVisibleHash, false);
            return;
        }

        Cursor.SetBool(IsVisibleHash, !InputManager.UsingGamepad);

        if (!InputManager.UsingGamepad)
        {
            MoveCursor();
            CheckObjectsUnderCursor();
            DoInput();
        }
    }

    private void MoveCursor()
    {
        Vector3 pos = canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
        // The cursor is placed at world z 0 whatever depth the camera conversion returns.
        pos.z = 0;

        transform.position = pos;
    }

    private void CheckObjectsUnderCursor()
    {
        if (ForceActive)
        {
            isActive = true;
            Cursor.SetBool(IsActiveHash, isActive);
            return;
        }

        if (ForceInactive)
        {
            isActive = false;
            Cursor.SetBool(IsActiveHash, isActive);
            return;
        }

        rayCastResults.Clear();

        // The ray starts from the cursor's own position converted back to screen space, not from
        // the raw mouse position.
        pointerData.position = canvas.worldCamera.WorldToScreenPoint(transform.position);

        EventSystem.current.RaycastAll(pointerData, rayCastResults);

        Button button = null;

        // The loop stops at the first hit whose parent chain holds an interactable Button.
        for (int i = 0; i < rayCastResults.Count; i++)
        {
            button = rayCastResults[i].gameObject.GetComponentInParent<Button>();

            if (button != null && button.IsInteractable())
            {
                break;
            }
        }

        isActive = button != null;
        Cursor.SetBool(IsActiveHash, isActive);
    }

    private void DoInput()
    {
        // The timer advances only while DoInput runs, which is while the mouse is in use, and
        // presses within 0.1 s of the last one are ignored.
        timeSinceLastPress += Time.unscaledDeltaTime;
        if (timeSinceLastPress < 0.1f)
        {
            return;
        }

        if (!InputManager.UsingGamepad && InputManager.GetMouseButtonDown(0))
        {
            Cursor.SetTrigger(PressedHash);
            timeSinceLastPress = 0;
        }
    }
}
