/*
 * One page of the options menu, shown and hidden through Animator triggers, with IsActive marking
 * it as the focus group in use. Show and Hide take effect at once. The slide-in variants set
 * IsActive only after a 0.3 s delay, and the slide-out variants deactivate the object after 0.3 s.
 * showCount counts shows, so a pending deactivation can tell whether the group was shown again in
 * between.
 */
using UnityEngine;

public class OptionsGroup : SimpleFocusGroup
{
    [SerializeField]
    private Animator Animator;

    private int showCount;

    /// <summary>
    /// Trigger names are hashed once and shared by every instance.
    /// </summary>
    private static int ShowParam = Animator.StringToHash("Show");
    private static int ShowFromLeftParam = Animator.StringToHash("ShowFromLeft");
    private static int ShowFromRightParam = Animator.StringToHash("ShowFromRight");

    private static int HideParam = Animator.StringToHash("Hide");
    private static int HideToLeftParam = Animator.StringToHash("HideToLeft");
    private static int HideToRightParam = Animator.StringToHash("HideToRight");

    public void Show()
    {
        gameObject.SetActive(true);
        showCount++;
        Animator.SetTrigger(ShowParam);
        IsActive = true;
    }

    public void ShowFromLeft()
    {
        gameObject.SetActive(true);
        showCount++;
        Animator.SetTrigger(ShowFromLeftParam);
        // Focus turns on only after the 0.3 s slide-in delay.
        this.InvokeActionRealtime(() => IsActive = true, 0.3f);
    }

    public void ShowFromRight()
    {
        gameObject.SetActive(true);
        showCount++;
        Animator.SetTrigger(ShowFromRightParam);
        this.InvokeActionRealtime(() => IsActive = true, 0.3f);
    }

    public void Hide()
    {
        // The trigger is set only while active in the hierarchy. Unlike the slide-out variants,
        // Hide deactivates the object immediately.
        if (gameObject.activeInHierarchy)
        {
            Animator.SetTrigger(HideParam);
        }

        IsActive = false;
        gameObject.SetActive(false);
    }

    public void HideToLeft()
    {
        Animator.SetTrigger(HideToLeftParam);
        IsActive = false;
        DeactivateAfterSlideOut();
    }
    public void HideToRight()
    {
        Animator.SetTrigger(HideToRightParam);
        IsActive = false;
        DeactivateAfterSlideOut();
    }

    /// <summary>
    /// Deactivation waits 0.3 s so the slide-out animation can play; a show in between keeps the
    /// group active.
    /// </summary>
    private void DeactivateAfterSlideOut()
    {
        // For example, HideToLeft at showCount 4 followed by ShowFromRight raises it to 5. The
        // pending callback then sees 4 != 5 and leaves the group active.
        int hiddenAtShowCount = showCount;
        this.InvokeActionRealtime(() => { if (hiddenAtShowCount == showCount) gameObject.SetActive(false); }, 0.3f);
    }

    private void Reset()
    {
        Animator = GetComponent<Animator>();
        // The focus-group search starts at the parent, so a UIFocusGroup on this object itself is
        // skipped.
        ParentFocusGroup = transform.parent.GetComponentInParent<UIFocusGroup>();
    }
}
