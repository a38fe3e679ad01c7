/*
 * List entry that shows the action icon of one tactics skill, dimmed when not contained, and
 * reports its own highlight to a callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemInfo : UIListItem
{
    public TacticsSkills Item { get; private set; }

    [SerializeField]
    public Image Icon;

    private System.Action<ItemInfo> highlightCallback;

    protected override void Reset()
    {
        base.Reset();

        // Reset fills the reference from a child object named Icon.
        Icon = transform.Find("Icon").GetComponent<Image>();
    }

    public void Initialize(TacticsSkills item, System.Action<ItemInfo> highlightCallback, bool contains)
    {
        // Full opacity when contains is true, otherwise alpha 0.25.
        if (contains)
        {
            Icon.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            Icon.color = new Color(1f, 1f, 1f, .25f);
        }
        this.highlightCallback = highlightCallback;
        Icon.sprite = TacticsDatabase.GetActionIcon(item.GetAction());
        Item = item;
    }

    protected override void OnHighlight()
    {
        if (highlightCallback != null)
        {
            highlightCallback(this);
        }
    }
}
