/*
 * Each opening refreshes every card, with card i showing TacticsItems value i + 1.
 */
using UnityEngine;

public class ItemsWindow : BaseWindowSingleton<ItemsWindow>
{
	[SerializeField]
	private ItemCard[] Cards;

	public override void Open()
	{
		base.Open();
		InitializeItems();
	}

	private void InitializeItems()
	{
		for (int i = 0; i < Cards.Length; i++)
		{
			Cards[i].Initialize((TacticsItems)(i + 1));
		}
	}
}
