/*
 * Builds the credits text from CreditsDatabase and scrolls it by a position from 0 to 1.
 * Initialize fills the main text and the side columns. Each SetPosition call then moves the items
 * root partway toward the position it was given.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class Credits : MonoBehaviour
{
    [SerializeField]
    RectTransform RectTransform;

    [SerializeField]
    RectTransform ItemsRoot;

    [SerializeField]
    TextMeshProUGUI MainText;

    [SerializeField]
    TextMeshProUGUI[] Columns;

    float? previousY;

    const string BoldStart = "<b>";
    const string BoldEnd = "</b>";

    public void Initialize()
    {
        InitializeText();
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void SetPosition(float position)
    {
        // Position 0 puts the items just below the visible area and 1 just above it. With a
        // 1000-high view and 3000-high items, y runs from -500 to 3500, and 0.5 gives 1500.
        var minY = -RectTransform.sizeDelta.y * 0.5f;
        var itemsY = ItemsRoot.sizeDelta.y;
        var maxY = RectTransform.sizeDelta.y * 0.5f + itemsY;

        var newY = Mathf.Lerp(minY, maxY, position);
        if (previousY != null)
        {
            // Each call moves only halfway from the previous position, so a jump is smoothed over
            // several calls.
            newY = Mathf.Lerp(previousY.Value, newY, 0.5f);
        }
        previousY = newY;

        ItemsRoot.anchoredPosition = new Vector2(0, newY);
    }

    [ContextMenu("Initialize Text")]
    void InitializeText()
    {
        int index = 0;
        var builder = new StringBuilder();
        var columnsBuilders = new StringBuilder[Columns.Length];
        for (int i = 0; i < Columns.Length; i++)
        {
            columnsBuilders[i] = new StringBuilder();
        }

        foreach (var item in CreditsDatabase.Instance.Items)
        {
            if (item.Format == CreditsFormats.Small)
            {
                // Small entries are dealt round-robin across the columns: with three columns they
                // go to 0, 1, 2, 0 and so on. Other entries go into the main text, and bold ones
                // are wrapped in rich-text tags.
                columnsBuilders[index].AppendLine(item.Text);

                index++;
                index %= Columns.Length;
            }
            else if (item.Format == CreditsFormats.Bold)
            {
                builder.Append(BoldStart);
                builder.Append(item.Text);
                builder.Append(BoldEnd);
                builder.AppendLine();
            }
            else
            {
                builder.AppendLine(item.Text);
            }
        }

        MainText.text = builder.ToString();
        for (int i = 0; i < Columns.Length; i++)
        {
            Columns[i].text = columnsBuilders[i].ToString();
        }
    }

    [ContextMenu("MoveToStart")]
    void MoveToStart()
    {
        SetPosition(0);
    }

    [ContextMenu("MoveToEnd")]
    void MoveToEnd()
    {
        SetPosition(1);
    }
}
