/*
 * Runs a pie-style action menu on a UI canvas, with gamepad-direction and pointer selection. Show
 * filters the supplied actions to the available ones, fills the fixed item slots and opens the
 * animator; choosing or cancelling only starts Hide. The outcome is settled in OnHideComplete,
 * which either reopens the menu on a sub-action list, executes the chosen action, or steps back
 * through a stack of earlier lists. The caller's close, cancel and execution callbacks are stored
 * per Show and cleared once fired. Lists whose first action is a body-part selection are handed to
 * a separate BodyPartSelectionMenu instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;

public class RadialMenu : MonoBehaviour
{
    /// <summary>
    /// Also true while the body-part menu is up, so Update keeps reading input then.
    /// </summary>
    public bool IsVisible => isVisible || BodyPartMenu.IsVisible;

    public bool CompletelyOpen { get; private set; }

    /// <summary>
    /// Position relative to the parent in units of design height; localPosition (540, -270) gives
    /// (0.5, -0.25), and z is dropped by the Vector2 conversion.
    /// </summary>
    public Vector2 CenterOffset
    {
        get
        {
            Vector3 m = transform.localPosition;
            return m / CanvasDesignHeight;
        }
    }

    [SerializeField] private Animator Animator = null;
    [SerializeField] private Image CenterIcon = null;
    [SerializeField] private GameObject CenterIconObject = null;
    [SerializeField] private RadialMenuItem[] Items = null;
    [SerializeField] private RadialMenuActionInfo Info = null;
    [SerializeField] private BodyPartSelectionMenu BodyPartMenu = null;

    private bool isVisible;
    private static int IsVisibleId = Animator.StringToHash("IsVisible");

    private List<TacticsAction> tempActions = new List<TacticsAction>();
    private List<TacticsAction> originalActions = new List<TacticsAction>();
    /// <summary>
    /// Each entry is a parent list saved on entering its sub-actions; popping it reopens that list
    /// on cancel.
    /// </summary>
    private Stack<List<TacticsAction>> backActionsStack = new Stack<List<TacticsAction>>();
    
    const float CanvasDesignHeight = 1080;
    
    private RadialMenuItem[] currentList;

    private System.Action closeCallback;
    private System.Action cancelCallback;
    private System.Action executionStartCallback;
    private System.Action executionCallback;

    private bool fakeExecution;

    private void Reset ()
    {
        Animator = GetComponent<Animator>();
    }

    public void Show(List<TacticsAction> copActions, TacticsAction originalAction, System.Action closeCallback, System.Action cancelCallback, System.Action executionStartCallback = null, System.Action executionCallback = null, bool fakeExecution = false)
    {
        CompletelyOpen = false;
        // copActions needs at least one entry, since element 0 is read before any check.
        if (copActions[0].ActionType.IsBodyPartSelection())
        {
            isVisible = false;
            BodyPartMenu.Show(copActions, 
                closeCallback: shot =>
                {
                    if (shot)
                    {
                        backActionsStack.Clear();
                        closeCallback?.Invoke();
                    }
                },
                cancelCallback: () =>
                {
                    if (backActionsStack.Count > 0)
                    {
                        Show(backActionsStack.Pop(), null, closeCallback, cancelCallback, executionStartCallback, executionCallback, false);
                    }
                    else
                    {
                        cancelCallback?.Invoke();
                    }
                }, 
                executionStartCallback, executionCallback, fakeExecution);
            return;
        }

        // Clears a Hide that may still be pending, so the new list can be hidden again later.
        hiding = false;
        this.fakeExecution = fakeExecution;
        originalActions = copActions;
        tempActions.Clear();
        foreach (var copAction in copActions)
        {
            if (copAction.IsAvailable)
            {
                tempActions.Add(copAction);
            }
        }

        // With nothing available, close and then cancel fire at once and the menu never opens.
        if (tempActions.Count == 0)
        {
            closeCallback();
            cancelCallback();
            isVisible = false;
            return;
        }

        this.closeCallback = closeCallback;
        this.cancelCallback = cancelCallback;
        this.executionStartCallback = executionStartCallback;
        this.executionCallback = executionCallback;
        
        gameObject.SetActive(true);

        selectedItem = null;
        
        if (originalAction != null && originalAction.Icon != null)
        {
            CenterIconObject.SetActive(true);
            CenterIcon.sprite = originalAction.Icon;
        }
        else
        {
            CenterIconObject.SetActive(false);
        }

        currentList = Items;

        // With 8 slots and 5 available actions, slots 0 to 4 get actions and slots 5 to 7 are
        // marked empty; actions past the last slot get no slot.
        for (int i = 0; i < currentList.Length; i++)
        {
            var item = currentList[i];
            if (i < tempActions.Count)
            {
                item.Initialize(this, tempActions[i], OnItemHighlighted, OnItemSelected);
            }
            else
            {
                item.IsEmpty = true;
            }
        }
        
        isVisible = true;
        
        Animator.SetBool(IsVisibleId, true);

        // Only the first enabled action is preselected; if none is enabled, nothing is selected
        // and the info panel stays as it was.
        SelectFirstItem();
    }

    private bool hiding;
    public void Hide()
    {
        // Stops a second Hide from restarting the close while one is under way.
        if (hiding)
            return;

        CompletelyOpen = false;
        hiding = true;

        Info.Hide();
        
        Animator.SetBool(IsVisibleId, false);
    }

    private void Update()
    {
        if (!IsVisible)
            return;

        // Cancel is ignored until OnShowComplete has set CompletelyOpen, and then closes with no
        // selection, which leads to stepping back or cancelling.
        if (InputManager.GetButton(InputActions.Cancel) && CompletelyOpen)
        {
            Hide();
        }

        Vector2 axis;
        axis.x = InputManager.GetAxisRaw(InputActions.Horizontal);
        axis.y = InputManager.GetAxisRaw(InputActions.Vertical);

        // A 0.5 dead zone keeps small stick drift from changing the selection.
        if (axis.magnitude > 0.5f)
        {
            SelectItemByDirection(axis.normalized);
        }
    }

    private void SelectFirstItem()
    {
        for (int i = 0; i < currentList.Length; i++)
        {
            var item = currentList[i];
            if (!item.IsEmpty && item.Action.IsEnabled)
            {
                item.Select();
                Info.Show(item.Action);
                break;
            }
        }
    }

    /// <summary>
    /// Picks the non-empty item whose direction from the menu centre is closest in angle to the
    /// stick; pushing straight up (0, 1) picks an item directly above at 0 degrees. Unlike
    /// SelectFirstItem, disabled actions can be picked here.
    /// </summary>
    private void SelectItemByDirection(Vector2 direction)
    {
        float min = float.MaxValue;
        RadialMenuItem selected = null;

        for (int i = 0; i < currentList.Length; i++)
        {
            var item = currentList[i];
            if (item.IsEmpty) continue;

            var v = (item.transform.position - transform.position).normalized;
            float angle = Vector2.Angle(direction, v);
            if (angle < min)
            {
                min = angle;
                selected = item;
            }
        }

        if (selected != null)
        {
            selected.Select();
            Info.Show(selected.Action);
        }
    }

    private void OnItemHighlighted(RadialMenuItem item)
    {
        item.Select();
        Info.Show(item.Action);
    }

    private RadialMenuItem selectedItem;
    private void OnItemSelected(RadialMenuItem item)
    {
        // Clicks during the opening animation are dropped.
        if (!CompletelyOpen)
            return;

        selectedItem = item;
        Hide();
    }

    /// <summary>
    /// Finishes a Hide: the stored selection decides whether to drill into sub-actions, run the
    /// action, or go back or cancel.
    /// </summary>
    private void OnHideComplete()
    {
        hiding = false;
        gameObject.SetActive(false);

        if (selectedItem != null)
        {
            var action = selectedItem.Action;
            if (action.SubActions != null)
            {
                // Reopened lists pass false for fakeExecution, so a choice made from them goes
                // through action.Execute.
                backActionsStack.Push(originalActions);

                InputManager.CurrentMapCategory = InputMapCategories.Default;
                Show(action.SubActions, action, closeCallback, cancelCallback, executionStartCallback, executionCallback, false);
            }
            else
            {
                isVisible = false;
                backActionsStack.Clear();

                // Each callback field is read and nulled before invoking, so every callback fires
                // at most once per opened menu.
                var cb = closeCallback;
                closeCallback = null;
                cb?.Invoke();

                var ecb = executionStartCallback;
                executionStartCallback = null;
                ecb?.Invoke();
                
                // With fakeExecution the completion callback runs at once instead of executing the
                // action.
                if (fakeExecution)
                {
                    executionCallback();
                }
                else
                {
                    action.Execute(executionCallback);
                }
                executionCallback = null;
                cancelCallback = null;
            }
        }
        else
        {
            if (backActionsStack.Count > 0)
            {
                var actions = backActionsStack.Pop();
                // Going back shows no center icon, since null is passed as the original action.
                Show(actions, null, closeCallback, cancelCallback, executionStartCallback, executionCallback, false);
            }
            else
            {
                isVisible = false;

                var cb = closeCallback;
                closeCallback = null;
                cb?.Invoke();

                var cbb = cancelCallback;
                cancelCallback = null;
                cbb?.Invoke();

                executionStartCallback = null;
                executionCallback = null;
            }
        }
    }

    private void OnShowComplete()
    {
        // Sets the flag that lets clicks and cancel take effect.
        CompletelyOpen = true;
    }
}
