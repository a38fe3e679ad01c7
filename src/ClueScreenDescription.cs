/*
 * Shows a description panel while the Calls button is held and the parent focus group has focus,
 * or keeps it shown after AlwaysShow until the object is enabled again. Show and Hide set the
 * Animator's IsVisible flag and report the panel to WindowManager as opened or closed. The panel
 * claims exclusive focus priority.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class ClueScreenDescription : PriorityFocusGroup, IPointerEnterHandler, IPointerExitHandler
{
    static int IsVisibleHash = Animator.StringToHash("IsVisible");

    [SerializeField] Animator Animator;
    [SerializeField] GameObject MouseHint;
    [SerializeField] UIFocusGroup ParentFocusGroup;

    bool showAlways;

    bool visible;

    public override UIElementPriority Priority
    {
        get
        {
            return UIElementPriority.ExclusiveFocusHolder;
        }
    }

    public void OnButtonDown()
    {
        if (showAlways)
            return;
        
        Animator.SetBool(IsVisibleHash, true);
    }

    public void OnButtonUp()
    {
        if (showAlways)
            return;

        HasFocus = false;
        Animator.SetBool(IsVisibleHash, false);

        WindowManager.OnFocusGroupOpened(this);
    }

    public void AlwaysShow()
    {
        showAlways = true;
        Show();
    }

    void OnEnable()
    {
        showAlways = false;
    }
    
    /// <summary>
    /// Hiding on disable also tells WindowManager that the panel closed.
    /// </summary>
    void OnDisable()
    {
        Hide();
    }

    void Update()
    {
        if (showAlways)
            return;
        
        MouseHint.SetActive(!InputManager.UsingGamepad && !showAlways);

        // While the panel holds focus, it closes when Calls is released. Otherwise it opens on a
        // press only if the parent group has focus, and it closes if the parent loses focus while
        // visible.
        if (HasFocus)
        {
            if (visible && !InputManager.GetButton(InputActions.Calls))
            {
                Hide();
            }
        }
        else
        {
            if (ParentFocusGroup.HasFocus)
            {
                if (!visible && InputManager.GetButton(InputActions.Calls))
                {
                    Show();
                }
            }
            else
            {
                if (visible)
                    Hide();
            }
        }
    }

    void Show()
    {
        visible = true;
        Animator.SetBool(IsVisibleHash, true);

        WindowManager.OnFocusGroupOpened(this);
    }
    
    void Hide()
    {
        visible = false;
        Animator.SetBool(IsVisibleHash, false);

        WindowManager.OnFocusGroupClosed(this);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
    }
}
