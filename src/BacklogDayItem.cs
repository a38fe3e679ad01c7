/*
 * Shows one day's group of backlog messages. Initialize stamps the day and writes its long-form
 * date into the heading. AddMessage clones the row template into the grid for each message that
 * the messages list doesn't already hold, so a repeated refresh adds no duplicate rows.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BacklogDayItem : MonoBehaviour {

    public int Day { get; internal set; }
    [SerializeField]
    private TextMeshProUGUI Date;

    [SerializeField]
    private BacklogMessageItem ItemTemplate;

    [SerializeField]
    private Transform Grid;

    public List<BacklogMessage> messages = new List<BacklogMessage>();

    public void Initialize(int day)
    {
        Day = day;
        // The day is an offset from the game's starting date; for example, day 3 is three days
        // after it.
        DateTime date = GameParametersDatabase.Instance.StartingDate.AddDays(day);
        Date.text = GameUtilities.DateToStringLong(date);
    }

    public void AddMessage(BacklogMessage message)
    {
        if (messages.Contains(message))
        {
            return;
        }

        AddItem(message);
    }

    private void AddItem(BacklogMessage message)
    {
        BacklogMessageItem item = GameObject.Instantiate(ItemTemplate.gameObject).GetComponent<BacklogMessageItem>();
        item.transform.SetParent(Grid);
        item.transform.localScale = new Vector3(1, 1, 1);
        item.Initialie(message);
        messages.Add(message);
    }
}
