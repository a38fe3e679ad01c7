/*
 * Shop entry for one hiring candidate, showing their card, stats and price in tabs. UpdateUI
 * enables the entry only if the employee is not already hired and the active budget covers the
 * price. It checks Jack's tabs on Jack's turn and Carter's remaining tabs otherwise. Both purchase
 * paths disable the entry, play the bought animation and report the price through the callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitShopCard : UIListItem
{
	public Employee Cop
	{
		get;
		private set;
	}

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private EmployeeCard Card;

	[SerializeField]
	private UnitStatsUI Stats;

	[SerializeField]
	private TextMeshProUGUI Price;

	private System.Action<int> callback;

	public void Initialize(Employee cop, System.Action<int> callback)
	{
		Cop = cop;
		Card.Initialize(cop);
		Stats.Initialize(cop);

		Price.text = cop.TabsPrice.ToString();

		this.callback = callback;
	}

	public void UpdateUI(bool jacksTurn)
	{
		// The price is re-read from the employee on every refresh.
		Price.text = Cop.TabsPrice.ToString();

		if (jacksTurn == true)
		{
			// Affordable means the budget is not below the price: price 5 with 5 tabs is enabled,
			// but with 4 tabs it is disabled.
			Interactable = !GameManager.State.Employees.Contains(Cop.Id)
				&& !(GameManager.State.Jack.Tabs < Cop.TabsPrice);
		}
		else
		{
			Interactable = !GameManager.State.Employees.Contains(Cop.Id)
				&& !(GameManager.State.Jack.CarterRemainingTabs < Cop.TabsPrice);
		}
	}

	public void HireForCarter()
	{
		GameManager.State.Employees.Candidates.HireForCarter(Cop);
		// This path deducts Carter's remaining tabs here; OnClick deducts nothing itself.
		GameManager.State.Jack.CarterRemainingTabs -= Cop.TabsPrice;

		SoundEffectManager.PlaySound("SpendTab", true, true);
		Animator.SetBool("IsBought", true);

		Interactable = false;

		if (callback != null)
		{
			callback(Cop.TabsPrice);
		}
	}

	protected override void OnClick()
	{
		GameManager.State.Employees.Candidates.Hire(Cop, true);
		Animator.SetBool("IsBought", true);

		Interactable = false;

		if (callback != null)
		{
			callback(Cop.TabsPrice);
		}
	}
}
