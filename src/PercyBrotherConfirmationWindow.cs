/*
 * Confirmation dialog with a question and a yes or no answer, where the answer text replaces the
 * question in place before an OK button closes it. PercyBrotherConfirmationWindow sets the texts
 * and records the choice. PercyBrotherAnswerAnimator resizes and fades the layout elements and
 * swaps which buttons are usable. The caller's callback gets the recorded choice when the window
 * closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class PercyBrotherAnswerAnimator : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI MessageText;
    [SerializeField]
    private LayoutElement MessageElement;
    [SerializeField]
    private CanvasGroup MessageGroup;

    [SerializeField]
    private TextMeshProUGUI AnswerText;
    [SerializeField]
    private LayoutElement AnswerElement;
    [SerializeField]
    private CanvasGroup AnswerGroup;

    [SerializeField]
    private LayoutElement YesButtonLayout;
    [SerializeField]
    private TextMeshProUGUI YesButtonText;
    [SerializeField]
    private Button YesButton;

    [SerializeField]
    private CanvasGroup NoButtonGroup;

    [SerializeField]
    private CanvasGroup OkButtonGroup;

    [SerializeField]
    private UIGroupNavigation Navigation;

    private bool isInTransition;
    public bool IsInTransition { get { return isInTransition; } }

    /// <summary>
    /// Resets to the question state. The text mesh is rebuilt first so preferredHeight matches the
    /// new message, the answer is collapsed and invisible, the yes button is 90 high, and only yes
    /// and no are usable.
    /// </summary>
    public void ShowMessage()
    {
        MessageText.ForceMeshUpdate();
        MessageElement.preferredHeight = MessageText.preferredHeight;
        MessageGroup.alpha = 1f;

        AnswerElement.preferredHeight = 0f;
        AnswerGroup.alpha = 0f;

        YesButtonLayout.preferredHeight = 90f;

        OkButtonGroup.interactable = false;
        YesButton.interactable = true;
        NoButtonGroup.interactable = true;
        NoButtonGroup.blocksRaycasts = true;
        NoButtonGroup.alpha = 1f;
    }

    public void ShowAnswer()
    {
        StartCoroutine(ShowAnsweCoroutine());
    }

    /// <summary>
    /// Over half a second t runs from 0 to 1. The message and yes text fade out by t = 0.5 because
    /// Lerp clamps t * 2, while the message, yes button and no button shrink or fade and the answer
    /// grows to its measured height. The answer then fades in over a quarter second, and only then
    /// is OK enabled and yes and no disabled.
    /// </summary>
    private IEnumerator ShowAnsweCoroutine()
    {
        isInTransition = true;
        Navigation.Disable();

        float messageHeight = MessageText.preferredHeight;
        AnswerText.ForceMeshUpdate();
        // The answer height is measured once here, so the answer text must be set before
        // ShowAnswer is called.
        float answerHeight = AnswerText.preferredHeight;
        float yesButtonHeight = YesButtonLayout.preferredHeight;

        float t = 0f;
        while (t < 1f)
        {
            t = Mathf.Clamp01(t + Time.deltaTime * 2f);

            MessageGroup.alpha = Mathf.Lerp(1f, 0f, t * 2f);
            MessageElement.preferredHeight = messageHeight * (1f - t);

            AnswerElement.preferredHeight = answerHeight * t;

            YesButtonLayout.preferredHeight = yesButtonHeight * (1f - t);
            YesButtonText.alpha = Mathf.Lerp(1f, 0f, t * 2f);
            NoButtonGroup.alpha = 1f - t;

            yield return null;
        }

        while (AnswerGroup.alpha < 1f)
        {
            AnswerGroup.alpha = Mathf.Clamp01(AnswerGroup.alpha + Time.deltaTime * 4f);
            yield return null;
        }

        OkButtonGroup.interactable = true;
        YesButton.interactable = false;
        NoButtonGroup.interactable = false;
        NoButtonGroup.blocksRaycasts = false;

        isInTransition = false;
    }
}

public class PercyBrotherConfirmationWindow : BaseWindowSingleton<PercyBrotherConfirmationWindow>
{
    [SerializeField]
    private UnitInfoCard UnitInfo;

    [SerializeField]
    private TextMeshProUGUI Message;

    [SerializeField]
    private TextMeshProUGUI Answer;

    [SerializeField]
    private PercyBrotherAnswerAnimator AnswerAnimator;

    private Action<bool> callback;
    private bool accepted;

    public void Show(Employee employee, Action<bool> callback)
    {
        this.callback = callback;
        UnitInfo.Initialize(employee);
        Message.text = TextDatabase.Localize("PercyBrotherMessage");

        Open();
        AnswerAnimator.ShowMessage();
    }

    /// <summary>
    /// Ignored during the transition. The answer text is set before ShowAnswer because the
    /// animation measures it at the start.
    /// </summary>
    public void Yes()
    {
        if (AnswerAnimator.IsInTransition)
            return;

        Answer.text = TextDatabase.Localize("PercyBrotherMessageYesResult");
        AnswerAnimator.ShowAnswer();
        accepted = true;
    }

    public void No()
    {
        if (AnswerAnimator.IsInTransition)
            return;

        Answer.text = TextDatabase.Localize("PercyBrotherMessageNoResult");
        AnswerAnimator.ShowAnswer();
        accepted = false;
    }

    /// <summary>
    /// The callback gets accepted as last set by Yes or No, and is cleared first so it runs at most
    /// once.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();
        Action<bool> callback = this.callback;
        this.callback = null;
        if (callback != null)
            callback(accepted);
    }
}
