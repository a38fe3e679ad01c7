/*
 * Builds the backlog view from GameManager.State.Backlog, walking the list from its last entry
 * back. Messages are grouped under one day item per day, with at most MaxDays day items placed.
 * UpdateList runs on Awake and on every enable. Day items and their rows persist in dayItems
 * between runs, so a refresh reuses existing days and only adds the messages they lack.
 */
using System.Collections.Generic;
using UnityEngine;

public class BacklogTab : MonoBehaviour
{
    [SerializeField]
    private GameObject NoMessages;

    [SerializeField]
    private BacklogDayItem DayItemTemplate;

    [SerializeField]
    private Transform List;

    private const int MaxDays = 14;

    private List<BacklogDayItem> dayItems = new List<BacklogDayItem>();
    private int dayItemIndex;

    private void Awake()
    {
        UpdateList();
    }

    private void OnEnable()
    {
        UpdateList();
    }

    public void UpdateList()
    {
        if (GameManager.State.Backlog.Count == 0)
        {
            NoMessages.SetActive(true);
            return;
        }

        NoMessages.SetActive(false);

        BacklogDayItem lastDayItem = null;
        dayItemIndex = 0;

        // Walking backwards gives the day of the last entry the first sibling slot.
        for (int i = GameManager.State.Backlog.Count - 1; i >= 0; i--)
        {
            BacklogMessage backlogMessage = GameManager.State.Backlog[i];

            if (lastDayItem == null || lastDayItem.Day != backlogMessage.Day)
            {
                lastDayItem = GetDayItem(backlogMessage.Day);
            }

            // GetDayItem returns null once MaxDays day items have been placed, and that ends the
            // walk; older entries are left out.
            if (lastDayItem == null)
            {
                break;
            }

            lastDayItem.AddMessage(backlogMessage);
        }
    }

    private BacklogDayItem GetDayItem(int day)
    {
        // dayItemIndex counts the day items placed in this refresh and also gives the next sibling
        // slot.
        if (dayItemIndex >= MaxDays)
        {
            return null;
        }

        for (int i = 0; i < dayItems.Count; i++)
        {
            if (dayItems[i].Day == day)
            {
                dayItemIndex++;
                return dayItems[i];
            }
        }

        BacklogDayItem clone = GameObject.Instantiate(DayItemTemplate.gameObject).GetComponent<BacklogDayItem>();
        clone.transform.SetParent(List);
        clone.transform.localScale = new Vector3(1, 1, 1);

        clone.Initialize(day);
        dayItems.Add(clone);

        // A new item is moved to the current slot so days follow walk order. For example, a new
        // day found third goes to sibling 2 even though it was instantiated last.
        clone.transform.SetSiblingIndex(dayItemIndex);
        dayItemIndex++;
        return clone;
    }
}
