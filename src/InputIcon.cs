/*
 * Shows the sprite for one action on the current input device and hides it when no sprite exists,
 * when the device is mouse/keyboard or touch and ShowForMouseAndKeyboard is off, or when an
 * assigned focus group lacks focus. SetIcon stores the action and device it used, so Update can
 * redraw when either the device or the focus state changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputIcon : MonoBehaviour
{
    [SerializeField]
    private InputActions Action = InputActions.None;
    [SerializeField]
    private Image Image;
    [SerializeField]
    private bool ShowForMouseAndKeyboard;
    [SerializeField]
    private GameObject AdditionalHintObject;
    [SerializeField]
    private UIFocusGroup FocusGroup;

    private InputDevices device;
    private bool hadFocus;

    private InputActions action = InputActions.None;

    public void SetIcon(InputActions action)
    {
        this.action = action;
        device = InputManager.CurrentDevice;

        Image.sprite = InputIconsDatabase.GetIcon(action, InputManager.CurrentDevice);

        bool showIcon = Image.sprite != null && ((InputManager.CurrentDevice != InputDevices.MouseAndKeyboard && InputManager.CurrentDevice != InputDevices.TouchScreen) || ShowForMouseAndKeyboard);
        // Focus only decides visibility; ignoreLayout below follows showIcon alone, so an
        // unfocused but valid icon still keeps its place in the layout.
        Image.enabled = showIcon && (FocusGroup != null ? FocusGroup.HasFocus : true);
        var layoutElement = GetComponent<LayoutElement>();
        if (layoutElement != null)
            layoutElement.ignoreLayout = !showIcon;

        if (AdditionalHintObject != null)
            AdditionalHintObject.SetActive(showIcon && (FocusGroup != null ? FocusGroup.HasFocus : true));
        if (FocusGroup != null)
            hadFocus = FocusGroup.HasFocus;
    }

    void Reset()
    {
        Image = GetComponent<Image>();
    }

    void Awake()
    {
        // A SetIcon call made before Awake sets action, so the inspector's Action only applies
        // when no one has picked an action yet.
        if (action == InputActions.None)
        {
            SetIcon(Action);
        }
    }

    private void Update()
    {
        if (InputManager.CurrentDevice != device || (FocusGroup != null && FocusGroup.HasFocus != hadFocus))
            SetIcon(action);
    }
}
