/*
 * A personnel window with one info card per employee. Once the window is fully open, clicking a
 * card shows that employee's details; the back button returns to the affairs screen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class PersonnelScreen : BaseWindowSingleton<PersonnelScreen>
{
	public void Show()
	{
		base.Open();
		// Cards are built only on the first Show, so employees added later never get a card here.
		if (!this.initialized)
		{
			this.InitializeEmployeeList();
		}
	}

	public void OnButtonClicked()
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
		this.Close();
		BaseWindowSingleton<AffairsScreen>.Instance.Open();
	}

	protected override void Update()
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
	}

	private void InitializeEmployeeList()
	{
		this.initialized = true;
		List<Employee> employees = GameManager.State.Employees.Employees;
		for (int i = 0; i < employees.Count; i++)
		{
			this.AddEmployeeCard(employees[i]);
		}
	}

	private void AddEmployeeCard(Employee employee)
	{
		// Each card is a copy of the template, parented to the grid without keeping its world
		// position, reset to unit scale and activated.
		UnitInfoCard unitInfoCard = UnityEngine.Object.Instantiate<UnitInfoCard>(this.UnitInfoCardTemplate);
		unitInfoCard.transform.SetParent(this.Grid, false);
		unitInfoCard.transform.localScale = Vector3.one;
		unitInfoCard.gameObject.SetActive(true);
		unitInfoCard.Initialize(employee, new Action<UnitInfoCard>(this.OnCardSelected), new Action<UnitInfoCard>(this.OnCardClicked));
		this.cards.Add(unitInfoCard);
	}

	private void OnCardSelected(UnitInfoCard card)
	{
	}

	private void OnCardClicked(UnitInfoCard card)
	{
		if (!base.CompletelyOpen)
		{
			return;
		}
		BaseWindowSingleton<EmployeeInfoWindow>.Instance.Show(card.Employee);
	}

	private List<UnitInfoCard> cards = new List<UnitInfoCard>();

	[SerializeField]
	private Transform Grid;

	[SerializeField]
	private UnitInfoCard UnitInfoCardTemplate;

	[SerializeField]
	private UITextLocalizer ContinueButtonText;

	private bool initialized;

	private UnitInfoCard selectedCard;
}
