/*
 * Shows a system-priority message with up to two option buttons and reports the chosen option
 * index to a callback. Show activates the object, sets the animator visible and registers it with
 * WindowManager as a focus group. Hide marks it closed and unregisters it, and Update then
 * deactivates the object.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FullScreenMessageWindow : PriorityFocusGroup
{
    [SerializeField] private Animator Animator;
    [SerializeField] private TextMeshProUGUI MessageText;
    [SerializeField] private Button Option1Button;
    [SerializeField] private TextMeshProUGUI Option1Text;
    [SerializeField] private Button Option2Button;
    [SerializeField] private TextMeshProUGUI Option2Text;

    public bool IsOpen { get; private set; }

    private Action<int> callback;

    private float timeClosed = 0;

    public override UIElementPriority Priority => UIElementPriority.SystemFullScreenMessage;

    public void Show(string message, string option1, string option2, Action<int> callback)
    {
        gameObject.SetActive(true);
        Animator.SetBool("IsVisible", true);
        WindowManager.OnFocusGroupOpened(this);

        IsOpen = true;

        timeClosed = 0f;
        this.callback = callback;

        MessageText.text = message;

        // An option that is null or empty hides its button.
        if (string.IsNullOrEmpty(option1))
        {
            Option1Button.gameObject.SetActive(false);
        }
        else
        {
            Option1Button.gameObject.SetActive(true);
            Option1Text.text = option1;
        }

        if (string.IsNullOrEmpty(option2))
        {
            Option2Button.gameObject.SetActive(false);
        }
        else
        {
            Option2Button.gameObject.SetActive(true);
            Option2Text.text = option2;
        }
    }

    public void Hide(Action callback)
    {
        IsOpen = false;

        // The given callback runs right away, before the focus group is unregistered, and is
        // separate from the one stored by Show.
        if (callback != null)
        {
            callback();
        }

        WindowManager.OnFocusGroupClosed(this);
    }

    private void Update()
    {
        if (IsOpen)
        {
            return;
        }

        timeClosed += Time.unscaledDeltaTime;
        // Any positive frame time passes this check, so the object is deactivated on the first
        // Update after Hide.
        if (timeClosed > 0.0f)
        {
            gameObject.SetActive(false);
        }
    }
    public void SelectOption(int option)
    {
        // Cleared before the call so the stored callback runs at most once per Show; selecting an
        // option does not hide the window.
        Action<int> a = callback;
        callback = null;
        if (a != null)
        {
            a(option);
        }
    }
}
