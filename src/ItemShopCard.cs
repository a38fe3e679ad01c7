/*
 * Shop card for one tactics item. The price is read from the inventory on every access. UpdateUI
 * sets Interactable from the current side's balance and the bought flag. A purchase, by click on
 * Jack's turn or through BuyForCarter on Carter's, marks the card bought, plays the bought
 * animation and reports the price to the Initialize callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemShopCard : UIListItem
{
	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private Image Icon;

	[SerializeField]
	private TMPro.TextMeshProUGUI Title;

	[SerializeField]
	private TMPro.TextMeshProUGUI Description;

	[SerializeField]
	private TMPro.TextMeshProUGUI Price;

	private Action<int> callback;

	private bool jacksTurn;

	private bool bought;

	public TacticsItems Item
	{
		get;
		private set;
	}

	public int ItemPrice => GameManager.State.Inventory.GetItemPrice(Item);

	public void Initialize(TacticsItems item, Action<int> callback)
	{
		Item = item;
		Icon.sprite = item.GetIcon();
		Title.text = item.GetName();
		Description.text = item.GetDescription();
		Price.text = ItemPrice.ToString();
		this.callback = callback;
	}

	public void UpdateUI(bool jacksTurn)
	{
		this.jacksTurn = jacksTurn;
		// A balance equal to the price is enough; for example, 5 tabs and a price of 5 stays
		// interactable.
		Interactable = (jacksTurn ? (GameManager.State.Jack.Tabs >= ItemPrice && !bought) : (GameManager.State.Jack.CarterRemainingTabs >= ItemPrice && !bought));
	}

	public void BuyForCarter()
	{
		// Carter's balance is debited here, while Jack's purchase goes through Inventory.BuyItem.
		GameManager.State.Jack.CarterRemainingTabs -= ItemPrice;
		SoundEffectManager.PlaySound("SpendTab");
		Animator.SetBool("IsBought", true);
		Interactable = false;
		bought = true;
		if (callback != null)
		{
			callback(GameManager.State.Inventory.GetItemPrice(Item));
		}
	}

	protected override void OnClick()
	{
		// Clicks during Carter's turn do nothing; his purchases go only through BuyForCarter.
		if (jacksTurn)
		{
			GameManager.State.Inventory.BuyItem(Item);
			Animator.SetBool("IsBought", true);
			Interactable = false;
			bought = true;
			if (callback != null)
			{
				callback(GameManager.State.Inventory.GetItemPrice(Item));
			}
		}
	}
}
