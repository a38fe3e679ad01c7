/*
 * Drives an on-screen cursor for the investigation screen. A gamepad stick moves it, and otherwise
 * it follows the mouse. Each Update, while the screen has focus and ScreenFade is not fading, it
 * moves the cursor, raycasts the UI at the cursor's position, and highlights the frame, main
 * image, clue or interactable button found there. It then places the tooltip and handles input.
 * The four cached target fields link hit-testing and input: CheckObjectsUnderCursor sets them, and
 * DoInput later in the same Update acts on them, so that call order matters.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InvestigationCursor : MonoBehaviour
{
    [SerializeField]
    private InvestigationScreen InvestigationScreen;
    [SerializeField]
    private Animator Cursor;
    [SerializeField]
    private Animator Tooltip;
    [SerializeField]
    private TextMeshProUGUI TooltipText;
    [SerializeField]
    private GameObject FramesHint;
    [SerializeField]
    private GameObject SequenceHint;
    [SerializeField]
    private float CursorSpeed = 1000f;

    /// <summary>
    /// Found on the root in OnEnable; its worldCamera converts between screen and world points for
    /// both mouse following and raycasting.
    /// </summary>
    private Canvas canvas;
    private PointerEventData pointerData;
    /// <summary>
    /// One list is reused for every raycast and cleared before each RaycastAll, so the scan does
    /// not allocate a new list each frame.
    /// </summary>
    private List<RaycastResult> rayCastResults = new List<RaycastResult>();
    private static int IsVisibleHash = Animator.StringToHash("IsVisible");
    private static int IsActiveHash = Animator.StringToHash("IsActive");
    private static int PressedHash = Animator.StringToHash("Pressed");
    /// <summary>
    /// Half of a 1920x1080 area in local units; combined with CursorHalfSize it keeps the
    /// gamepad-driven cursor inside the edges.
    /// </summary>
    private const float HalfWidth = 960f;
    private const float HalfHeight = 540f;
    private const float CursorHalfSize = 50f;

    /// <summary>
    /// Targets currently under the cursor: CheckObjectsUnderCursor refreshes them and DoInput acts
    /// on them.
    /// </summary>
    private InvestigationFrame frame;
    private InvestigationMainImage mainImage;
    private InvestigationScreenClue clue;
    private Button button;

    private bool tooltipVisible;
    private bool isActive;
    /// <summary>
    /// Starts above the 0.2-second cooldown in DoInput so the first press is not ignored.
    /// </summary>
    private float timeSinceLastAction = 1f;

    private void OnEnable()
    {
        // Created only once, so both survive the component being disabled and enabled again.
        if (canvas == null)
        {
            canvas = transform.root.GetComponent<Canvas>();
        }

        if (pointerData == null)
        {
            pointerData = new PointerEventData(EventSystem.current);
        }

        Cursor.SetBool(IsVisibleHash, true);
    }

    private void Update()
    {
        // Visibility tracks focus every frame; while unfocused or fading, the tooltip is hidden
        // and nothing after the return runs, so targets keep whatever highlight they had.
        Cursor.SetBool(IsVisibleHash, InvestigationScreen.HasFocus);
        if (!InvestigationScreen.HasFocus || ScreenFade.IsFading)
        {
            CustomCursor.FadeIn();
            tooltipVisible = false;
            Tooltip.SetBool(IsVisibleHash, tooltipVisible);

            return;
        }

        // Moving comes first so the raycast uses this frame's position; tooltip placement and
        // input then see the freshly found targets.
        CustomCursor.FadeOut();
        MoveCursor();
        CheckObjectsUnderCursor();
        MoveToolTip();

        DoInput();
    }

    private void MoveCursor()
    {
        if (InputManager.UsingGamepad)
        {
            // Gamepad path integrates the stick with unscaled time, so the cursor moves even when
            // timeScale is 0. Example: full stick (1.0) at speed 1000 and 1/60 s gives about 16.7
            // units per frame, then the position is clamped to x in [-910, 910] and y in [-490,
            // 490].
            var pos = transform.localPosition;
            var x = InputManager.GetAxis(InputActions.Horizontal);
            var y = InputManager.GetAxis(InputActions.Vertical);

            pos.x += x * CursorSpeed * Time.unscaledDeltaTime;
            pos.y += y * CursorSpeed * Time.unscaledDeltaTime;

            pos.x = Mathf.Clamp(pos.x, -HalfWidth + CursorHalfSize, HalfWidth - CursorHalfSize);
            pos.y = Mathf.Clamp(pos.y, -HalfHeight + CursorHalfSize, HalfHeight - CursorHalfSize);

            transform.localPosition = pos;
        }
        else
        {
            // Mouse path maps the screen position into the world through the canvas camera; z is
            // forced to 0 so depth from the camera conversion is discarded.
            var mousePos = canvas.worldCamera.ScreenToWorldPoint(Input.mousePosition);
            mousePos.z = 0f;
            transform.position = mousePos;
        }
    }

    private void CheckObjectsUnderCursor()
    {
        // While a frame is zoomed, no scan happens and the tooltip is hidden; current targets stay
        // as they were.
        if (frame != null && frame.IsZooming)
        {
            tooltipVisible = false;
            Tooltip.SetBool(IsVisibleHash, tooltipVisible);

            return;
        }

        // While the main image is zoomed the scan is skipped, which keeps mainImage set so DoInput
        // can zoom it back out.
        if (mainImage != null && mainImage.IsZooming)
        {
            return;
        }

        rayCastResults.Clear();
        // The raycast uses the cursor's own position converted to screen space, so gamepad and
        // mouse share the same hit test.
        pointerData.position = canvas.worldCamera.WorldToScreenPoint(transform.position);
        EventSystem.current.RaycastAll(pointerData, rayCastResults);

        var newFrame = default(InvestigationFrame);
        var newMainImage = default(InvestigationMainImage);
        var newClue = default(InvestigationScreenClue);
        var newButton = default(Button);

        // Hits are checked in raycast order; within each hit, a frame is tried before the main
        // image, clue and button, and the loop stops at the first hit giving one of the first
        // three or an interactable button.
        for (int i = 0; i < rayCastResults.Count; i++)
        {
            var result = rayCastResults[i];

            // GetComponentInParent lets a hit on any child graphic count for the component on an
            // ancestor.
            newFrame = result.gameObject.GetComponentInParent<InvestigationFrame>();
            if (newFrame != null)
            {
                break;
            }

            newMainImage = result.gameObject.GetComponentInParent<InvestigationMainImage>();
            if (newMainImage != null)
            {
                break;
            }

            newClue = result.gameObject.GetComponentInParent<InvestigationScreenClue>();
            if (newClue != null)
            {
                break;
            }

            newButton = result.gameObject.GetComponentInParent<Button>();
            if (newButton != null && newButton.IsInteractable())
            {
                break;
            }
        }

        // Each target is swapped only when it changes: the old one is dehighlighted before the new
        // one is highlighted, so staying over the same target does not re-trigger either call.
        if (newFrame != frame)
        {
            if (frame != null)
            {
                frame.Dehighlight();
            }
            frame = newFrame;
            if (frame != null)
            {
                frame.Highlight();
            }
        }

        if (newMainImage != mainImage)
        {
            if (mainImage != null)
            {
                mainImage.Dehighlight();
            }
            mainImage = newMainImage;
            if (mainImage != null)
            {
                mainImage.Highlight();
            }
        }

        if (newClue != clue)
        {
            if (clue != null)
            {
                clue.Dehighlight();
            }
            clue = newClue;
            if (clue != null)
            {
                clue.Highlight();
            }
        }

        if (newButton != button)
        {
            if (button != null)
            {
                // Buttons get the UI select and deselect calls, reusing this cursor's pointer
                // data.
                button.OnDeselect(pointerData);
            }
            button = newButton;
            if (button != null && newButton.IsInteractable())
            {
                button.OnSelect(pointerData);
            }
        }

        // The cursor shows its active state whenever any target was found; DoInput also uses this
        // flag to ignore gamepad presses over empty space.
        isActive = newFrame != null || newMainImage != null || newClue != null || newButton != null;
        Cursor.SetBool(IsActiveHash, isActive);

        // Only frames get a tooltip. Its text comes from the frame's Description; a sequence slot
        // shows SequenceHint, any other slot shows FramesHint, and a frame with no slot shows
        // neither.
        tooltipVisible = newFrame != null && !newFrame.IsZooming;
        Tooltip.SetBool(IsVisibleHash, tooltipVisible);

        if (tooltipVisible)
        {
            TooltipText.text = newFrame.Description;
            var frameSlot = newFrame.GetComponentInParent<InvestigationFrameSlot>();
            if (frameSlot != null)
            {
                FramesHint.SetActive(!frameSlot.IsSequenceSlot);
                SequenceHint.SetActive(frameSlot.IsSequenceSlot);
            }
            else
            {
                FramesHint.SetActive(false);
                SequenceHint.SetActive(false);
            }
        }
    }

    private void MoveToolTip()
    {
        if (!tooltipVisible)
        {
            return;
        }

        // When the cursor's local x exceeds 300 the tooltip moves to local x -640; otherwise it
        // sits at 100.
        if (transform.localPosition.x > 300f)
        {
            Tooltip.transform.localPosition = new Vector2(-640f, 0f);
        }
        else
        {
            Tooltip.transform.localPosition = new Vector2(100f, 0f);
        }
    }

    private void DoInput()
    {
        // Each action resets the timer to 0, so further input is ignored for 0.2 seconds of
        // unscaled time (about 12 frames at 60 fps).
        timeSinceLastAction += Time.unscaledDeltaTime;
        if (timeSinceLastAction < 0.2f)
        {
            return;
        }

        // A mouse click here only plays the press animation; everything below acts only for the
        // gamepad.
        if (!InputManager.UsingGamepad && InputManager.GetMouseButtonDown(0))
        {
            Cursor.SetTrigger(PressedHash);
            timeSinceLastAction = 0f;
        }

        if (!InputManager.UsingGamepad)
        {
            return;
        }

        if (!isActive)
        {
            return;
        }

        // Action2 is checked before Submit, so if both are pressed in one frame only the frame is
        // sent to the other list.
        if (frame != null && !frame.IsZooming)
        {
            if (InputManager.GetButtonDown(InputActions.Action2))
            {
                var slot = frame.GetComponentInParent<InvestigationFrameSlot>();
                if (slot != null)
                {
                    slot.SendFrameToOtherList();
                }
                timeSinceLastAction = 0f;
                Cursor.SetTrigger(PressedHash);
            }
            else if (InputManager.GetButtonDown(InputActions.Submit))
            {
                frame.ZoomIn();
                timeSinceLastAction = 0f;
                Cursor.SetTrigger(PressedHash);
            }
        }

        // Submit toggles the main image's zoom; mainImage stays set while zoomed because the scan
        // is skipped then.
        if (mainImage != null && InputManager.GetButtonDown(InputActions.Submit))
        {
            if (!mainImage.IsZooming)
            {
                mainImage.ZoomIn();
            }
            else
            {
                mainImage.ZoomOut();
            }
            timeSinceLastAction = 0f;
            Cursor.SetTrigger(PressedHash);
        }

        // These checks are independent of each other, so one Submit acts on every target field
        // that is set.
        if (clue != null && InputManager.GetButtonDown(InputActions.Submit))
        {
            clue.ZoomIn();
            timeSinceLastAction = 0f;
            Cursor.SetTrigger(PressedHash);
        }

        if (button != null && button.IsInteractable() && InputManager.GetButtonDown(InputActions.Submit))
        {
            // The gamepad press is passed to the button as a pointer click using the shared
            // pointer data.
            button.OnPointerClick(pointerData);
            timeSinceLastAction = 0f;
            Cursor.SetTrigger(PressedHash);
        }
    }
}
