/*
 * Lets input actions drive a UI Button. Each frame, if any assigned action was pressed this frame
 * and the control has focus, it fires OnActionEvent and can also simulate a pointer click with
 * pressed and normal animation triggers. Focus needs the required selection when OnlyIfSelected is
 * set, then comes from the parent focus group, or otherwise from whether no window is open. The
 * held state is compared across frames to raise OnButtonDown and OnButtonUp on its edges.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonActionActivator : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private InputIcon Icon;
    [SerializeField] public UIFocusGroup FocusGroup;
    [SerializeField] bool OnlyIfSelected;
    [SerializeField] [HideInInspectorBasedOn("OnlyIfSelected", true)] GameObject SelectableTarget;

    [SerializeField]
    [Tooltip("The event that will be invoked when action is activated.")]
    private UnityEvent OnActionEvent;
    [SerializeField]
    [Tooltip("The event that will be invoked when action button is hold down.")]
    private UnityEvent OnButtonDown;
    [SerializeField]
    [Tooltip("The event that will be invoked when action button is released.")]
    private UnityEvent OnButtonUp;

    [SerializeField] private bool DoClick = true;
    [SerializeField] private InputActions[] Actions = new InputActions[1];

    /// <summary>
    /// Holds last frame's held-and-focused value; the edge between it and the current value drives
    /// OnButtonDown and OnButtonUp.
    /// </summary>
    private bool previousState;
    /// <summary>
    /// Static, so every instance shares one PointerEventData, created on the first click with the
    /// EventSystem current at that moment.
    /// </summary>
    private static PointerEventData pointerData;

    public void SetAction(InputActions[] actions)
    {
        // Index 0 is read when Icon is set, so the array needs at least one action in that case.
        Actions = actions;

        if (Icon != null)
        {
            Icon.SetIcon(Actions[0]);
        }
    }

    /// <summary>
    /// Fills references from this object, its children and its parents when the component is reset
    /// in the editor.
    /// </summary>
    void Reset()
    {
        button = GetComponent<Button>();
        Icon = GetComponentInChildren<InputIcon>();
        FocusGroup = GetComponentInParent<UIFocusGroup>();
    }

    void Awake()
    {
        // Only references left empty in the inspector are looked up here.
        if (FocusGroup == null)
        {
            FocusGroup = GetComponentInParent<UIFocusGroup>();
        }

        if (button == null)
        {
            button = GetComponent<Button>();
        }

        if (Icon != null)
        {
            Icon.SetIcon(Actions[0]);
        }
    }

    void Update()
    {
        // previousState is not updated while the overlay is shown. A button released during that
        // time raises OnButtonUp on the first frame after the overlay hides.
        if (DebugOverlay.IsVisible)
        {
            return;
        }

        bool hasFocus = HasFocus;
        // IsDown is true only on the frame of the press, so holding the button does not repeat the
        // activation.
        bool pressed = IsDown && hasFocus;
        if (pressed)
        {
            ActivateButton();
        }

        bool currentState = IsPressed && hasFocus;
        if (currentState && !previousState)
        {
            OnButtonDown.Invoke();
        }
        if (!currentState && previousState)
        {
            OnButtonUp.Invoke();
        }
        previousState = currentState;
    }

    bool HasFocus
    {
        get
        {
            if (OnlyIfSelected)
            {
                // The control counts as focused only when the EventSystem's selected object is
                // SelectableTarget, or this object if none is set. The check is skipped when there
                // is no EventSystem.
                var btn = SelectableTarget != null ? SelectableTarget.gameObject : gameObject;
                if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != btn)
                {
                    return false;
                }
            }

            if (FocusGroup != null)
            {
                return FocusGroup.HasFocus;
            }

            return !WindowManager.AnyWindowOpen;
        }
    }

    /// <summary>
    /// Walks the ancestors recursively, excluding t itself, and returns false on reaching the root.
    /// </summary>
    static bool IsInParent(Transform t, GameObject obj)
    {
        if (t.parent == null)
        {
            return false;
        }

        if (t.parent.gameObject == obj)
        {
            return true;
        }

        return IsInParent(t.parent, obj);
    }

    bool IsDown
    {
        get
        {
            // Any one of the actions is enough; the loop stops at the first one pressed.
            for (int i = 0; i < Actions.Length; i++)
            {
                if (InputManager.GetButtonDown(Actions[i]))
                {
                    return true;
                }
            }

            return false;
        }
    }

    bool IsPressed
    {
        get
        {
            for (int i = 0; i < Actions.Length; i++)
            {
                if (InputManager.GetButton(Actions[i]))
                {
                    return true;
                }
            }

            return false;
        }
    }

    void ActivateButton()
    {
        // The event fires even when DoClick is off or the button is not interactable.
        OnActionEvent.Invoke();

        if (DoClick && button != null && button.IsInteractable())
        {
            if (pointerData == null)
            {
                pointerData = new PointerEventData(EventSystem.current);
            }

            // OnPointerClick runs the button's own click handling, so its onClick listeners fire
            // just as they would for a mouse click.
            button.OnPointerClick(pointerData);

            if (button.animator != null)
            {
                button.animator.SetTrigger(button.animationTriggers.pressedTrigger);
                // The normal trigger is set 0.1 seconds later, and only if the object is still
                // active then.
                this.InvokeActionRealtime(() =>
                {
                    if (gameObject.activeInHierarchy)
                    {
                        button.animator.SetTrigger(button.animationTriggers.normalTrigger);
                    }
                }, 0.1f);
            }
        }
    }
}
