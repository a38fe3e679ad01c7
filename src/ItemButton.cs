/*
 * One inventory slot button that shows an item's icon and count and passes hover, selection and
 * clicks to callbacks from its owner. The Count setter drives the visuals: at zero it dims the
 * icon, hides the badge and disables the button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using TMPro;

public class ItemButton : MonoBehaviour, IPointerEnterHandler, ISelectHandler
{
    [SerializeField]
    private Button Button;
    [SerializeField]
    private Image Icon;
    [SerializeField]
    private GameObject CountRoot;
    [SerializeField]
    private TextMeshProUGUI CountText;

    public TacticsItems Item { get; private set; }
    private int count;

    public int Count
    {
        get { return count; }
        set
        {
            count = value;
            CountRoot.SetActive(count > 0);
            if (count > 0)
                CountText.text = count.ToString();

            if (count == 0)
                Icon.color = new Color(1f, 1f, 1f, 0.5f);
            else
                Icon.color = new Color(1f, 1f, 1f, 1f);

            Button.interactable = count > 0;
        }
    }

    private Action<ItemButton> highlightCallback;
    private Action<ItemButton> selectCallback;
    private Action<ItemButton> clickCallback;

    /// <summary>
    /// The callbacks are invoked without null checks, so Initialize must run before any pointer or
    /// select event reaches the button.
    /// </summary>
    public void Initialize(TacticsItems item, int count, Action<ItemButton> highlightCallback, Action<ItemButton> selectCallback, Action<ItemButton> clickCallback)
    {
        this.highlightCallback = highlightCallback;
        this.selectCallback = selectCallback;
        this.clickCallback = clickCallback;

        Icon.sprite = TacticsDatabase.GetActionIcon(item.GetAction());
        Item = item;
        Count = count;
    }

    /// <summary>
    /// Zero-count clicks are dropped here as well as by the disabled Button.
    /// </summary>
    public void OnClick()
    {
        if (count == 0)
            return;

        clickCallback(this);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        highlightCallback(this);        
    }

    void ISelectHandler.OnSelect(BaseEventData eventData)
    {
        selectCallback(this);
    }

    private BaseEventData selectEvent;

    /// <summary>
    /// SetSelectedGameObject makes the event system send a select event to this object's handlers,
    /// which reaches selectCallback. The Button then gets OnSelect directly with an event-data
    /// object that is created once and reused.
    /// </summary>
    public void Select()
    {
        EventSystem.current.SetSelectedGameObject(gameObject);

        if (selectEvent == null)
            selectEvent = new BaseEventData(EventSystem.current);
        
        Button.OnSelect(selectEvent);
    }
}
