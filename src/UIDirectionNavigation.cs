/*
 * Moves gamepad selection, and keyboard selection when enabled, among the Selectables under this
 * object's direct children. It picks the item that lies most nearly in the stick's direction, and
 * turns off each item's built-in Unity navigation. While the focus group has focus, Update
 * rebuilds the list when dirty, one call late so the layout can settle. It restores a selection
 * when focus is gained or the input device changes, and recomputes the reachable items when the
 * selection changes. Stick input is read only after that; on losing focus the selection is
 * cleared.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDirectionNavigation : MonoBehaviour
{
    [SerializeField] private UIFocusGroup FocusGroup;
    [SerializeField] bool SupportKeyboardInput;

    /// <summary>
    /// Seconds before another step is allowed: set to 0.3 after a successful move, lowered every
    /// frame.
    /// </summary>
    private float delay;
    private List<Selectable> children = new List<Selectable>();
    private Selectable selectedButton;
    private bool isDirty;
    /// <summary>
    /// The items a move may reach from the current selection, filtered by UpdateNavigation.
    /// </summary>
    private List<Selectable> accessibleButtons = new List<Selectable>();
    private bool hadFocus;
    private bool initialized;
    /// <summary>
    /// Flips on each dirty call, so FixNavigation does its work on every second call.
    /// </summary>
    private bool shouldWaitWhileLayoutUpdates = true;
    private InputDevices previousDevice;
    private Selectable previousSelectedButton;

    void UpdateInput()
    {
        if(!InputManager.UsingGamepad && !SupportKeyboardInput)
        {
            return;
        }

        Vector2 direction = new Vector2(InputManager.GetAxisRaw(InputActions.Horizontal), InputManager.GetAxisRaw(InputActions.Vertical));
        // Magnitude 0.5 acts as a dead zone. At 60 frames per second, the 0.3 second delay allows
        // about one step every 18 frames while the stick is held.
        if (direction.magnitude > 0.5f && delay <= 0f)
        {
            if (SelectItemByDirection(direction.normalized))
            {
                delay = 0.3f;
            }
        }
        delay -= Time.deltaTime;
    }

    bool SelectItemByDirection(Vector2 direction)
    {
        // Picks the candidate whose direction from the selection has the largest cosine with the
        // input, limited to dot > 0, the half-plane ahead. With input (1,0), an item at (10,0)
        // scores 1 and one at (5,5) scores 0.707, so the first wins; distance plays no part.
        // selectedButton must be set, since it is dereferenced.
        float mostAccuratePosibility = float.MinValue;
        Selectable closestItem = null;
        for (int i = 0; i < accessibleButtons.Count; i++)
        {
            Selectable item = accessibleButtons[i];
            if (selectedButton == item)
            {
                continue;
            }

            Vector3 diff = (item.transform.position - selectedButton.transform.position).normalized;
            float dot = Vector2.Dot(direction, diff);
            if (dot > mostAccuratePosibility && dot > 0f)
            {
                mostAccuratePosibility = dot;
                closestItem = item;
            }
        }

        if (closestItem != null)
        {
            SelectItem(closestItem);
        }

        return closestItem != null;

    }

    //this seems to fix obscure bug which causes manual navigation to fail without a reason
    protected void FixNavigation()
    {
        if (EventSystem.current == null)
        {
            return;
        }

        // The first call after SetDirty only clears this flag and returns, so the rebuild happens
        // on the next frame.
        if (shouldWaitWhileLayoutUpdates)
        {
            shouldWaitWhileLayoutUpdates = false;
            return;
        }

        children.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            // Each direct child gives at most its first Selectable found. Inactive items and items
            // with NoFocusButton are skipped.
            var item = transform.GetChild(i).GetComponentInChildren<Selectable>();
            if (item != null && item.gameObject.activeInHierarchy && item.GetComponent<NoFocusButton>() == null)
            {
                children.Add(item);
            }
        }

        for (int i = 0; i < children.Count; i++)
        {
            // Built-in navigation is turned off so that only this script's direction logic moves
            // the selection.
            if (children[i].navigation.mode != Navigation.Mode.None)
            {
                children[i].navigation = new Navigation { mode = Navigation.Mode.None };
            }
        }

        // Non-interactable items are dropped only after their navigation is cleared. FixSelection
        // must run before UpdateNavigation because it sets the selectedButton that
        // UpdateNavigation measures from.
        children.RemoveAll(b => !b.interactable);
        FixSelection();
        UpdateNavigation();

        isDirty = false;
        shouldWaitWhileLayoutUpdates = true;
    }

    private void FixSelection()
    {
        bool selectionExists = false;

        for (int i = 0; i < children.Count; i++)
        {
            // Keeps the current selection if it is still in the list, selecting it again.
            // Otherwise it falls back to the first interactable item.
            if (children[i].interactable && children[i] == selectedButton)
            {
                SelectItem(children[i]);
                selectionExists = true;
                break;
            }
        }

        if (!selectionExists)
        {
            SelectFirstItem();
        }
    }

    void SelectItem(Selectable item)
    {
        // With no gamepad and keyboard support off, nothing is selected and selectedButton is left
        // as it was.
        if(!InputManager.UsingGamepad && !SupportKeyboardInput)
        {
            return;
        }

        // Clearing first makes the EventSystem treat the same object as a new selection, so its
        // select handlers run again.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(item.gameObject);
        selectedButton = item;
    }

    void RemoveSelection()
    {
        // Clears the selection only if it belongs to this list, so a selection elsewhere is left
        // alone.
        for (int i = 0; i < children.Count; i++)
        {
            if (EventSystem.current.currentSelectedGameObject == children[i].gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
                break;
            }
        }
    }

    public void SelectFirstItem()
    {
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i].interactable)
            {
                SelectItem(children[i]);
                break;
            }
        }
    }

    public void SelectLastItem()
    {
        for (int i = children.Count - 1; i >= 0; i--)
        {
            if (children[i].interactable)
            {
                SelectItem(children[i]);
                break;
            }
        }
    }

    void Reset()
    {
        FocusGroup = GetComponentInParent<UIFocusGroup>();
    }

    void Start()
    {
        if (FocusGroup == null)
        {
            FocusGroup = GetComponentInParent<UIFocusGroup>();
        }
    }

    public void SetDirty()
    {
        isDirty = true;
    }

    void Update()
    {
        if (FocusGroup.HasFocus)
        {
            if (isDirty)
            {
                FixNavigation();
            }
            else
            {
                // Focus was just gained. The first time after enabling, the list is marked dirty
                // for a full rebuild; later gains only restore the selection.
                if (!hadFocus)
                {
                    if (!initialized)
                    {
                        SetDirty();
                        initialized = true;
                    }
                    else
                    {
                        FixSelection();
                    }
                }
                else
                {
                    // On a device switch, a usable device restores the selection and a mouse-only
                    // setup clears it.
                    if (InputManager.CurrentDevice != previousDevice)
                    {
                        if(InputManager.UsingGamepad || SupportKeyboardInput)
                        {
                            FixSelection();
                        }
                        else
                        {
                            RemoveSelection();
                        }
                    }
                }
            }

            // Compares the selectedButton field, so moves made by SelectItemByDirection also
            // trigger a recompute of the reachable items.
            if(previousSelectedButton != selectedButton && !isDirty)
            {
                previousSelectedButton = selectedButton;
                UpdateNavigation();
            }

            if (!isDirty)
            {
                UpdateInput();
            }
        }

        if (!FocusGroup.HasFocus)
        {
            // Runs on the frame focus is lost, so the selection is cleared once.
            if (hadFocus)
            {
                RemoveSelection();
            }
        }
        // Recorded every frame so that the next Update can detect device changes and changes in
        // focus.
        previousDevice = InputManager.CurrentDevice;
        hadFocus = FocusGroup.HasFocus;
    }

    private void UpdateNavigation()
    {
        if(!InputManager.UsingGamepad && !SupportKeyboardInput)
        {
            return;
        }

        // Removes every item C hidden behind another item B as seen from the selection, where (sel
        // - B)·(C - B) < 0. With the selection at (0,0), B at (1,0) and C at (2,0), the dot is -1,
        // so C is removed and moving right reaches B first.
        accessibleButtons = new List<Selectable>(children);
        for (int i = 0; i < children.Count; i++)
        {
            var button = children[i];
            if (button == selectedButton)
            {
                continue;
            }

            Vector3 diff = selectedButton.transform.position - button.transform.position;
            for (int j = 0; j < children.Count; j++)
            {
                var other = children[j];
                if (button == other || other == selectedButton)
                {
                    continue;
                }

                Vector3 otherDiff = other.transform.position - button.transform.position;
                if (Vector2.Dot(diff, otherDiff) < 0f)
                {
                    accessibleButtons.Remove(other);
                }
            }
        }
    }

    void OnDisable()
    {
        // The next gain of focus after re-enabling triggers a full rebuild again.
        initialized = false;
    }
}
