/*
 * Shows a carousel of text options where one item is visible at a time. Items are taken from the
 * children of ItemsRoot in Awake, or cloned from ItemTemplate by AddItem. NextItem and
 * PreviousItem wrap the index, slide the old item out and the new one in, then fire ValueChanged
 * and play a click. Update adds unscaled time toward a rate limit and reads the horizontal axis
 * only while ParentElement is the EventSystem's selected object. The stick has to return near the
 * centre before it can change the option again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsList : MonoBehaviour
{
    /// <summary>
    /// This is the minimum number of unscaled seconds between two changes. Update adds
    /// Time.unscaledDeltaTime, so the limit still holds while timeScale is 0.
    /// </summary>
    private const float DelayBetweenChanges = 0.1f;
    /// <summary>
    /// The stick counts as released when the absolute horizontal value drops below 0.25.
    /// </summary>
    private const float ReleaseForce = 0.25f;
    /// <summary>
    /// A change needs the horizontal value beyond ±0.75.
    /// </summary>
    private const float ActivationForce = 0.75f;
    /// <summary>
    /// The absolute vertical value must stay under 0.5 at the same time, so a push that is mostly
    /// vertical does not change the option.
    /// </summary>
    private const float HighActivationForce = 0.5f;

    [SerializeField]
    private Transform ItemsRoot;

    [SerializeField]
    private OptionsListItem ItemTemplate;

    [SerializeField]
    private Selectable ParentElement;

    [SerializeField]
    private Button PreviousButton;

    [SerializeField]
    private Button NextButton;

    [SerializeField]
    private UnityEngine.Events.UnityEvent ValueChanged;

    private List<OptionsListItem> items = new List<OptionsListItem>();
    private int currentIndex;
    private float timeSinceLastChange;
    /// <summary>
    /// This is false after a change until the horizontal axis falls back under ReleaseForce, so
    /// holding the stick gives one step per push. It is also set true whenever ParentElement is not
    /// selected.
    /// </summary>
    private bool released;

    public int CurrentIndex
    {
        get
        {
            return currentIndex;
        }

        set
        {
            // With 3 items, 7 becomes 2 and -1 becomes 0. This shows the target item directly,
            // with no slide, hides all the others, and does not invoke ValueChanged.
            currentIndex = Mathf.Clamp(value, 0, items.Count - 1);

            for (var i = 0; i < items.Count; i++)
            {
                if (i < currentIndex)
                {
                    items[i].Hide();
                }
                else if (i > currentIndex)
                {
                    items[i].Hide();
                }
                else
                {
                    items[i].Show();
                }
            }
        }
    }

    public string CurrentItem
    {
        get { return items[currentIndex].Text; }
    }

    public int Count
    {
        get { return items.Count; }
    }

    public int AddItem(string text)
    {
        // The template is kept inactive by Awake, so the clone is activated explicitly below.
        var item = Instantiate(ItemTemplate.gameObject).GetComponent<OptionsListItem>();
        item.transform.SetParent(ItemsRoot);
        item.transform.localScale = Vector3.one;
        item.gameObject.SetActive(true);
        // Zeroing sizeDelta and anchoredPosition makes the clone take exactly the area of its
        // anchors. All items overlap in the same place, and their animators decide which one
        // shows.
        item.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        item.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        item.Text = text;

        items.Add(item);

        // The returned index can be passed to CurrentIndex. Adding an item does not change the
        // current index.
        return items.Count - 1;
    }

    public void NextItem()
    {
        // A change is rejected while the current item's animator is in a transition, or when less
        // than DelayBetweenChanges has passed since the last change.
        if (items[currentIndex].IsInTransition || timeSinceLastChange < DelayBetweenChanges)
        {
            return;
        }

        // With a single item there is nothing to switch to, so no event and no sound happen.
        if (Count < 2)
        {
            return;
        }

        // Resetting the timer here starts the delay only for changes that actually happen.
        timeSinceLastChange = 0f;

        items[currentIndex].GoToLeft();

        currentIndex++;
        // The index wraps around: with 3 items, going next from index 2 gives 0.
        if (currentIndex > Count - 1)
        {
            currentIndex = 0;
        }

        items[currentIndex].ComeFromRight();

        ValueChanged.Invoke();
        SoundEffectManager.PlaySound("Click", true, true);
    }

    public void PreviousItem()
    {
        if (items[currentIndex].IsInTransition || timeSinceLastChange < DelayBetweenChanges)
        {
            return;
        }

        if (Count < 2)
        {
            return;
        }

        timeSinceLastChange = 0f;

        items[currentIndex].GoToRight();

        currentIndex--;
        // The index wraps around: with 3 items, going back from index 0 gives 2.
        if (currentIndex < 0)
        {
            currentIndex = Count - 1;
        }

        items[currentIndex].ComeFromLeft();

        ValueChanged.Invoke();
        SoundEffectManager.PlaySound("Click", true, true);
    }

    public void Clear()
    {
        foreach (var item in items)
        {
            // Deactivating first hides the item at once, because Destroy only takes effect at the
            // end of the frame.
            item.gameObject.SetActive(false);
            Destroy(item.gameObject);
        }

        items.Clear();
    }

    private void Awake()
    {
        // Hiding the template keeps it off screen, and it is why clones start inactive until
        // AddItem activates them.
        ItemTemplate.gameObject.SetActive(false);

        for (int i = 0; i < ItemsRoot.childCount; i++)
        {
            var item = ItemsRoot.GetChild(i).GetComponent<OptionsListItem>();

            // The template may itself be a child of ItemsRoot, so it is skipped here.
            if (item == ItemTemplate)
            {
                continue;
            }

            if (item == null)
            {
                // The warning does not skip this child; the loop still adds it.
                Debug.LogWarning("An item in options list does not have OptionsListItem component.", gameObject);
            }

            items.Add(item);
        }

        if (items.Count > 0)
        {
            CurrentIndex = 0;
        }
    }

    private void OnEnable()
    {
        if (items.Count > 0)
        {
            // An Animator returns to its default state when its object is disabled, so Show is
            // triggered again on the current item.
            items[currentIndex].Show();
        }
    }

    private void Update()
    {
        // Unscaled time keeps the delay running during a pause.
        timeSinceLastChange += Time.unscaledDeltaTime;
        UpdateInput();
    }

    private void UpdateInput()
    {
        if (items.Count == 0 || items[currentIndex].IsInTransition || ParentElement == null)
        {
            return;
        }

        // Input is read only while ParentElement holds the selection. Otherwise released is set,
        // so the first push after the element is selected counts.
        if (EventSystem.current == null ||
            EventSystem.current.currentSelectedGameObject == null ||
            EventSystem.current.currentSelectedGameObject != ParentElement.gameObject)
        {
            released = true;
            return;
        }

        var vertical = Mathf.Abs(InputManager.GetAxisRaw(InputActions.Vertical));
        var horizontal = InputManager.GetAxisRaw(InputActions.Horizontal);

        // After a change, nothing happens until the stick nearly centres.
        if (!released)
        {
            if (Mathf.Abs(horizontal) < ReleaseForce)
            {
                released = true;
            }
        }
        else
        {
            if (horizontal > ActivationForce && vertical < HighActivationForce)
            {
                released = false;
                NextItem();
            }
            else if (horizontal < -ActivationForce && vertical < HighActivationForce)
            {
                released = false;
                PreviousItem();
            }
        }
    }
}
