/*
 * Runs a modal body-part picker. Show fills each button from the action for its body part, selects
 * a default, registers with the window manager and starts the open animation. Clicks count only
 * after OnShowComplete marks the menu fully open; a click, the cancel input or lost focus then
 * starts Hide. OnHideComplete takes the execution path if a button was chosen and the cancel path
 * otherwise, clearing each callback before calling it, so each runs at most once per Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BodyPartSelectionMenu : PriorityFocusGroup
{
    [SerializeField]
    private Animator Animator;
    [SerializeField]
    private BodyPartButton[] Buttons;
    [SerializeField]
    private RadialMenuActionInfo Info;
    [SerializeField]
    private UIGroupNavigation Navigation;
    
    public bool IsVisible { get; private set; }
    public override UIElementPriority Priority
    {
        get { return UIElementPriority.Map; }
    }

    private Action<bool> closeCallback;
    private Action cancelCallback;
    private Action executionStartCallback;
    private Action executionCallback;
    private bool fakeExecution;

    private bool completelyOpen = false;
    private bool hiding = false;
    private static int IsVisibleId = Animator.StringToHash("IsVisible");
    private BodyPartButton selectedItem;

    public void Show(List<TacticsAction> copActions, Action<bool> closeCallback, Action cancelCallback, Action executionStartCallback, Action executionCallback, bool fakeExecution = false)
    {
        completelyOpen = false;
        hiding = false;

        IsVisible = true;
        this.closeCallback = closeCallback;
        this.cancelCallback = cancelCallback;
        this.executionStartCallback = executionStartCallback;
        this.executionCallback = executionCallback;
        this.fakeExecution = fakeExecution;

        selectedItem = null;

        gameObject.SetActive(true);

        WindowManager.OnFocusGroupOpened(this);

        for (int i = 0; i < copActions.Count; i++)
        {
            var copAction = copActions[i];
            // Body part values are treated as one-based, so an action whose body part is 3 fills
            // Buttons[2].
            int index = (int)copAction.ActionType.GetBodyPart() - 1;
            Buttons[index].Initialize(copAction, OnItemHighlighted, OnItemSelected);
        }

        // Buttons[2] is the preferred default. If its action is disabled, the first enabled button
        // in array order is taken, and if none is enabled nothing is selected or shown.
        var first = Buttons[2];
        if (first.Action.IsEnabled)
        {
            first.Select();
            Info.Show(first.Action);
        }
        else
        {
            for (int i = 0; i < Buttons.Length; i++)
            {
                if (Buttons[i].Action.IsEnabled)
                {
                    Buttons[i].Select();
                    Info.Show(Buttons[i].Action);
                    break;
                }
            }
        }

        Animator.SetBool(IsVisibleId, true);
        Navigation.SetDirty(1);
    }

    public void Hide()
    {
        // Repeated calls during the exit animation are ignored, so the focus group is closed only
        // once until OnHideComplete resets the flag.
        if (hiding)
        {
            return;
        }
        completelyOpen = false;
        hiding = true;
        WindowManager.OnFocusGroupClosed(this);
        Info.Hide();
        Animator.SetBool(IsVisibleId, false);
    }

    private void Update()
    {
        if (hiding)
        {
            return;
        }

        if (InputManager.GetButton(InputActions.Cancel) || !HasFocus)
        {
            // Cancel input or lost focus closes the menu only after the open animation has
            // finished; earlier presses have no effect.
            if (completelyOpen)
            {
                Hide();
            }
        }
    }

    private void OnItemHighlighted(BodyPartButton item)
    {
        // Keeps exactly one button selected and the info panel in step with it.
        for (int i = 0; i < Buttons.Length; i++)
        {
            if (Buttons[i] != item)
            {
                Buttons[i].Deselect();
            }
        }
        item.Select();
        Info.Show(item.Action);
    }

    private void OnItemSelected(BodyPartButton item)
    {
        // Clicks made during the open animation are dropped.
        if (!completelyOpen)
        {
            return;
        }

        // Recording the item makes OnHideComplete take the execution path.
        selectedItem = item;
        Hide();
    }

    private void OnShowComplete()
    {
        completelyOpen = true;
    }

    public void OnHideComplete()
    {
        hiding = false;
        gameObject.SetActive(false);
        IsVisible = false;

        // Execution path order: close callback with true, then the execution start callback, then
        // the action runs and reports to the execution callback; the cancel callback is discarded.
        if (selectedItem != null)
        {
            var closeCallback = this.closeCallback;
            this.closeCallback = null;
            if (closeCallback != null)
            {
                closeCallback(true);
            }

            var executionStart = executionStartCallback;
            executionStartCallback = null;
            if (executionStart != null)
            {
                executionStart();
            }

            var executionCallback = this.executionCallback;
            this.executionCallback = null;
            cancelCallback = null;

            // With fakeExecution the action itself is skipped and the completion callback is
            // called at once.
            if (fakeExecution)
            {
                executionCallback();
            }
            else
            {
                selectedItem.Action.Execute(executionCallback);
            }

            return;
        }

        // Cancel path: close callback with false, then the cancel callback, and both execution
        // callbacks are discarded.
        var close = this.closeCallback;
        this.closeCallback = null;
        if (close != null)
        {
            close(false);
        }

        var cancelCb = this.cancelCallback;
        this.cancelCallback = null;
        if (cancelCb != null)
        {
            cancelCb();
        }

        executionStartCallback = null;
        executionCallback = null;
    }
}
