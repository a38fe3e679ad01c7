/*
 * Builds explicit Unity navigation links among a panel's Selectables, so directional input moves
 * to the nearest item on each side. It also keeps a selection inside the panel while its focus
 * group has focus. Items come from each direct child's first Selectable when ShallowList is set,
 * or else from all descendants not owned by a nested UIGroupNavigation. SetDirty requests a
 * rebuild, which Update performs after a frame countdown; the selection is then restored by index.
 * The selected index is tracked every frame so it survives rebuilds, focus changes and device
 * switches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIGroupNavigation : MonoBehaviour
{
    /// <summary>
    /// Why the list asks for a rebuild: items appeared or were removed, or items were shown or
    /// hidden.
    /// </summary>
    public enum Cause
    {
        VisibilityChanged,
        ActiveChanged
    }

    [SerializeField] private UIFocusGroup FocusGroup;
    [SerializeField] bool SupportKeyboardInput;
    [SerializeField] bool ShallowList;
    [SerializeField] bool ManualNavigation;
    [SerializeField] bool IsHorizontal = true;
    [SerializeField] bool IsVertical = true;
    [SerializeField] bool ResetIndexOnDisable = true;

    private List<Selectable> children = new List<Selectable>();

    private bool isDirty;
    private bool hadFocus;
    /// <summary>
    /// The number of FixNavigation calls to skip before a requested rebuild actually runs.
    /// </summary>
    private int waitFrames = 1;
    private bool initialized;
    private InputDevices previousDevice;
    /// <summary>
    /// The position of the selected object in children, used to put the selection back after a
    /// rebuild or a gain of focus.
    /// </summary>
    private int selectedChildIndex;

    /// <summary>
    /// When true, Update returns at once; it is set only by Disable and Enable.
    /// </summary>
    public bool IsDisabled { get; private set; }

    public int SelectedChildIndex { get { return selectedChildIndex; } }

    public bool SupportKeyboard { get { return SupportKeyboardInput; } }

    public void FixSelection()
    {
        bool selectionExists = false;
        //this silly search stops one item from being selected be two buttons at the same time
        if (!selectionExists)
        {
            // Searches forward from the stored index, then wraps to 0 up to the index. With 5
            // items, index 3 and item 3 not interactable, item 4 is chosen. The stored index
            // itself is updated later, in UpdateSelectedChildIndex.
            for (int i = selectedChildIndex; i < children.Count; i++)
            {
                if (children[i].interactable)
                {
                    selectionExists = true;
                    SelectItem(i);
                    break;
                }
            }
        }
        // SelectItem may do nothing when only a mouse is in use, but selectionExists is still set,
        // so the wrap-around search is skipped.
        if (!selectionExists)
        {
            for (int i = 0; i < children.Count && i < selectedChildIndex; i++)
            {
                if (children[i].interactable)
                {
                    selectionExists = true;
                    SelectItem(i);
                    break;
                }
            }
        }
    }
    void SelectItem(int i)
    {
        if(!InputManager.UsingGamepad && !SupportKeyboardInput)
        {
            return;
        }

        // Clearing first makes the EventSystem treat the same object as a new selection.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(children[i].gameObject);
    }

    void RemoveSelection()
    {
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i] == null)
            {
                continue;
            }

            if (EventSystem.current.currentSelectedGameObject == children[i].gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
                break;
            }
        }
    }

    public void SelectFirstItem()
    {
        // The index is reset before the empty check, so it is 0 even when nothing can be selected.
        selectedChildIndex = 0;
        if (children.Count == 0)
        {
            return;
        }
        SelectItem(selectedChildIndex);
    }

    public void SelectLastItem()
    {
        if (children.Count == 0)
        {
            return;
        }
        // Picks the last interactable item; if none is interactable, the index is left unchanged.
        for (int i = children.Count - 1; i >= 0; i--)
        {
            if (children[i].interactable)
            {
                selectedChildIndex = i;
                SelectItem(selectedChildIndex);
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

    public void SetDirty(int waitFrames = 1)
    {
        // With the default of 1, the first Update only counts down and the second one rebuilds.
        // With 0, the rebuild happens on the next Update.
        this.waitFrames = waitFrames;
        isDirty = true;
    }

    /// <summary>
    /// Either cause changes the layout, so the links are rebuilt after the default wait.
    /// </summary>
    public void SetDirty(Cause cause)
    {
        SetDirty();
    }

    void Update()
    {
        if (IsDisabled)
        {
            return;
        }
        if (FocusGroup.HasFocus)
        {

            if (isDirty)
            {
                FixNavigation();
            }
            else
            {
                if (!hadFocus)
                {
                    // On the first focus since enabling, the list is rebuilt; on later gains the
                    // selection is restored from the stored index.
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

            if (!isDirty)
            {
                // Skipped while dirty, because the list may not match the hierarchy until it is
                // rebuilt.
                UpdateSelectedChildIndex();
            }
        }

        if (!FocusGroup.HasFocus)
        {
            if (hadFocus)
            {
                // The selection is cleared once, on the frame focus is lost.
                RemoveSelection();
            }
        }

        previousDevice = InputManager.CurrentDevice;
        hadFocus = FocusGroup.HasFocus;
    }

    private void UpdateSelectedChildIndex()
    {
        if (children.Count == 0 || EventSystem.current == null || EventSystem.current.currentSelectedGameObject == null)
        {
            return;
        }

        // Clamps the index into range: with 3 items and index 5, it becomes 2. A selected object
        // outside the list leaves the clamped index in place.
        if (selectedChildIndex > children.Count - 1)
        {
            selectedChildIndex = children.Count - 1;
        }

        if (children[selectedChildIndex] == null || EventSystem.current.currentSelectedGameObject != children[selectedChildIndex].gameObject)
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] == null)
                {
                    continue;
                }

                if (EventSystem.current.currentSelectedGameObject == children[i].gameObject)
                {
                    selectedChildIndex = i;
                    break;
                }
            }
        }
    }

    void OnDisable()
    {
        initialized = false;
        if (ResetIndexOnDisable)
        {
            selectedChildIndex = 0;
        }
        // Clearing hadFocus makes the next focused frame count as a fresh gain. The reset index
        // makes FixSelection start from the first item.
        hadFocus = false;
    }

    private void FixNavigation()
    {
        if (EventSystem.current == null)
        {
            return;
        }

        // Counts down the frames set by SetDirty before doing the rebuild.
        if (waitFrames > 0)
        {
            waitFrames -= 1;
            return;
        }

        children.Clear();
        if (ShallowList)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                var item = transform.GetChild(i).GetComponentInChildren<Selectable>();
                if (item != null && item.gameObject.activeInHierarchy && item.GetComponent<NoFocusButton>() == null)
                {
                    children.Add(item);
                    // Records the selected object's position in the new list, so the selection
                    // keeps its item even when the order changes.
                    if (item.gameObject == EventSystem.current.currentSelectedGameObject)
                    {
                        selectedChildIndex = children.Count - 1;
                    }
                }
            }
        }
        else
        {
            var items = GetComponentsInChildren<Selectable>();
            for (int i = 0; i < items.Length; i++)
            {
                var item = items[i];
                if (!item.gameObject.activeInHierarchy || item.GetComponent<NoFocusButton>() != null)
                {
                    continue;
                }

                // GetComponentInParent finds the nearest UIGroupNavigation from the item upward,
                // so items under a nested group are left to that group.
                UIGroupNavigation otherParent = item.GetComponentInParent<UIGroupNavigation>();
                if (otherParent == this || otherParent == null)
                {
                    children.Add(item);
                    if (item.gameObject == EventSystem.current.currentSelectedGameObject)
                    {
                        selectedChildIndex = children.Count - 1;
                    }
                }
            }
        }

        // With ManualNavigation on, the navigation set in the inspector is left untouched.
        if (!ManualNavigation)
        {
            for (int i = 0; i < children.Count; i++)
            {
                Selectable item = children[i];
                // Each side gets the nearest interactable item strictly on that side, or null when
                // that axis is turned off.
                item.navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnUp = IsVertical ? GetObjectOn(item, Up) : null,
                    selectOnDown = IsVertical ? GetObjectOn(item, Down) : null,
                    selectOnLeft = IsHorizontal ? GetObjectOn(item, Left) : null,
                    selectOnRight = IsHorizontal ? GetObjectOn(item, Right) : null
                };
            }
        }

        // The dirty flag is cleared before FixSelection picks the item at the stored index, or the
        // next interactable one.
        isDirty = false;
        FixSelection();
    }

    static bool Up(Vector3 a, Vector3 b)
    {
        // The 0.01 tolerance keeps items in the same row or column from counting as above or
        // below: with a.y = 100.005 and b.y = 100, this is false.
        return a.y > b.y + 0.01f;
    }

    static bool Down(Vector3 a, Vector3 b)
    {
        return a.y < b.y - 0.01f;
    }

    static bool Left(Vector3 a, Vector3 b)
    {
        return a.x < b.x - 0.01f;
    }

    static bool Right(Vector3 a, Vector3 b)
    {
        return a.x > b.x + 0.01f;
    }

    private delegate bool ComparePositon(Vector3 a, Vector3 b);

    private Selectable GetObjectOn(Selectable s, ComparePositon compare)
    {
        // Picks the closest item on that side by squared distance, even one far off to the side.
        // From (0,0) going Up, (50,20) at 2900 beats (0,100) at 10000.
        Selectable selectable = null;

        foreach (var item in children)
        {
            if (item == s || !item.interactable)
            {
                continue;
            }

            if (compare.Invoke(item.transform.position, s.transform.position))
            {
                if (selectable == null || (item.transform.position - s.transform.position).sqrMagnitude < (selectable.transform.position - s.transform.position).sqrMagnitude)
                {
                    selectable = item;
                }
            }
        }

        return selectable;
    }

    static bool AlmostSame(float a, float b)
    {
        // True when the two values differ by less than one unit.
        return Mathf.Abs(a - b) < 1f;
    }

    public void Disable()
    {
        // The selection is cleared only if it is one of this group's items, and Update stops until
        // Enable is called.
        IsDisabled = true;
        RemoveSelection();
    }

    public void Enable()
    {
        IsDisabled = false;
        // Marks the list for a rebuild after the default one-frame wait.
        SetDirty();
    }
}
