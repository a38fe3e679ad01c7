/*
 * Runs an in-place two-step prompt: a confirmation panel, then on acceptance an optional result
 * panel that needs its own OK. Show takes exclusive input focus and each way out releases it once.
 * The accept callback runs on yes, and the close callback runs when the prompt ends by no, by OK,
 * or by a yes with no result message. The two showing flags track which step is visible and gate
 * every button handler.
 */
using System;
using TMPro;
using UnityEngine;

public class ConfirmationMessage : MonoBehaviour
{
    [SerializeField] private Animator ConfirmationMessageAnimator;
    [SerializeField] private TextMeshProUGUI ConfirmationMessageText;
    [SerializeField] private Animator ResultMessageAnimator;
    [SerializeField] private TextMeshProUGUI ResultMessageText;
    static int IsVisibleHash = Animator.StringToHash("IsVisible");

    private bool isShowingConfirmation;
    private bool isShowingResult;
    private bool shouldShowResult;

    private Action acceptCallback;
    private Action closeCallback;

    public void Show(string confirmationMessage, string resultMessage, Action acceptCallback, Action closeCallback)
    {
        InputManager.GetExclusiveFocus(gameObject);

        this.acceptCallback = acceptCallback;
        this.closeCallback = closeCallback;
        isShowingConfirmation = true;
        isShowingResult = false;

        ConfirmationMessageText.text = confirmationMessage;
        ConfirmationMessageAnimator.SetBool(IsVisibleHash, true);

        // A null or empty result message skips the second step, and OnYes then finishes the prompt
        // at once.
        shouldShowResult = !string.IsNullOrEmpty(resultMessage);
        if (shouldShowResult)
        {
            ResultMessageText.text = resultMessage;
        }

        ResultMessageAnimator.SetBool(IsVisibleHash, false);
    }

    public void Hide()
    {
        // Returning early when nothing is shown keeps focus from being released twice, for example
        // from OnDisable after OnOK has already hidden the prompt.
        if (!isShowingConfirmation && !isShowingResult)
        {
            return;
        }

        InputManager.ReleaseExclusiveFocus();

        ConfirmationMessageAnimator.SetBool(IsVisibleHash, false);
        ResultMessageAnimator.SetBool(IsVisibleHash, false);
        isShowingConfirmation = false;
        isShowingResult = false;
    }

    public void OnYes()
    {
        if (!isShowingConfirmation)
        {
            return;
        }

        isShowingConfirmation = false;

        // The accept callback runs while isShowingConfirmation is already false, so a repeated
        // OnYes from inside it returns at once.
        RaiseCallback(ref acceptCallback);

        ConfirmationMessageAnimator.SetBool(IsVisibleHash, false);

        if (shouldShowResult)
        {
            ResultMessageAnimator.SetBool(IsVisibleHash, true);
            isShowingResult = true;
        }
        else
        {
            InputManager.ReleaseExclusiveFocus();
            RaiseCallback(ref closeCallback);
        }
    }

    public void OnNo()
    {
        if (!isShowingConfirmation)
        {
            return;
        }

        Hide();

        // The accept callback is not run on this path.
        RaiseCallback(ref closeCallback);
    }

    public void OnOK()
    {
        if (!isShowingResult)
        {
            return;
        }

        Hide();

        RaiseCallback(ref closeCallback);
    }

    private void OnEnable()
    {
        Hide();
    }

    private void OnDisable()
    {
        Hide();
    }

    private void RaiseCallback(ref Action callback)
    {
        Action a = callback;
        // Cleared before the call, so a callback that calls Show again keeps the callbacks it just
        // stored.
        callback = null;
        if (a != null)
        {
            a();
        }
    }
}
