using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Wraps a Toggle as a list item. Turning it on plays a sound and invokes OnSelected, and every
/// change updates the Animator's IsOn bool. Navigation moves turn on the toggle of the object the
/// event system reports as selected. On enable, only the item at sibling index 1, the second child,
/// starts on.
/// </summary>
public class ToggleListItem : ListUIItem, IMoveHandler
{
    private static int IsOnHash = Animator.StringToHash("IsOn");

    [SerializeField]
    private TMPro.TextMeshProUGUI Target;

    [SerializeField]
    private UnityEngine.Events.UnityEvent OnSelected;

    [SerializeField]
    private AudioSource SelectSound;

    [SerializeField]
    private Animator Animator;

    private Toggle toggle;

    protected override void Awake()
    {
        base.Awake();

        toggle = GetComponent<Toggle>();

        toggle.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnEnable()
    {
        toggle.isOn = transform.GetSiblingIndex() == 1;
        // The animator is synced here because OnValueChanged may not fire if isOn was already the
        // same.
        Animator.SetBool(IsOnHash, this.toggle.isOn);
    }

    void IMoveHandler.OnMove(AxisEventData eventData)
    {
        var selectedToggle = eventData.selectedObject.GetComponent<ToggleListItem>();
        // Objects without a ToggleListItem are left alone.
        if (selectedToggle != null)
            selectedToggle.toggle.isOn = true;
    }

    private void OnValueChanged(bool value)
    {
        if (value)
        {
            SelectSound.Play();
        }

        // OnSelected fires only when the toggle turns on, not when it turns off.
        if (value && OnSelected != null)
        {
            OnSelected.Invoke();
        }

        Animator.SetBool(IsOnHash, value);
    }
}
