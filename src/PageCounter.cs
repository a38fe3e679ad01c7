/*
 * Page dots. SetIndex grows the list by cloning FirstItem under the same parent, shows the first
 * count items and gives only the one at index the selected alpha.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageCounter : MonoBehaviour
{
    [SerializeField] private Image FirstItem = null;
    [SerializeField] private float SelectedAlpha = 1f;
	[SerializeField] private float DeselectedAlpha = 0.5f;

	private List<Image> Items = new List<Image>();

	public void SetIndex(int index, int count)
    {
        if (Items.Count == 0)
            Items.Add(FirstItem);

        // Items are never removed, so after a larger count the surplus dots simply stay inactive.
        while (Items.Count <= count)
        {
            Image item = Instantiate(FirstItem, FirstItem.transform.parent, false);
            Items.Add(item);
        }

        // turn on/off counter items
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].gameObject.SetActive(i < count);

            Color color = Items[i].color;
            Items[i].color = new Color(color.r, color.g, color.b, i == index ? SelectedAlpha : DeselectedAlpha);
        }
    }
}
