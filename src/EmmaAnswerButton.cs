/*
 * One answer choice: Initialize shows it with short text and plays Enter, and a click runs the
 * callback, plays Select, and hides and disables every sibling answer button under the same
 * parent.
 */
using System;
using TMPro;
using UnityEngine;

public class EmmaAnswerButton : ListUIItem
{
    [SerializeField] private Animator Animator;
    [SerializeField] private TextMeshProUGUI Text;

    private string fullAnswer;
    private Action callback;

    public void Initialize(string shortAnswer, string fullAnswer, Action callback)
    {
        this.callback = callback;
        Text.text = shortAnswer;
        this.fullAnswer = fullAnswer;
        IsInteractable = true;
        gameObject.SetActive(true);
        Enter();
    }

    private void Enter()
    {
        Animator.SetTrigger("Enter");
    }

    public void Exit()
    {
        Animator.SetTrigger("Exit");
    }

    /// <summary>
    /// Replaces the short label with the full answer kept from Initialize.
    /// </summary>
    public void OnChangeTextToLongAnswer()
    {
        Text.text = fullAnswer;
    }

    protected override void OnClick()
    {
        // Turned off first so a second click can't run the callback again.
        IsInteractable = false;

        callback();

        Animator.SetTrigger("Select");

        var buttons = transform.parent.GetComponentsInChildren<EmmaAnswerButton>();
        foreach (var button in buttons)
        {
            if (button != this)
            {
                button.Animator.SetTrigger("Hide");
                button.IsInteractable = false;
            }
        }
    }
}
