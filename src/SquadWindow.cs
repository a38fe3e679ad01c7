/*
 * Scrollable list of cards for every living employee, refreshed each time the window opens. Cards
 * persist between openings: the cops list records which employees already have one. Cards of
 * employees who have died are destroyed, and only missing living employees get new cards. Each
 * frame the vertical input axis scrolls the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SquadWindow : BaseWindowSingleton<SquadWindow>
{
	[SerializeField]
	private UnitInfoCard CardPrefab;

	[SerializeField]
	private Transform CardsRoot;

	[SerializeField]
	private ScrollRect Scroll;

	private List<Employee> cops = new List<Employee>();

	public override void Open()
	{
		base.Open();

		InitializeCards();
	}

	protected override void Update()
	{
		DoScrolling();
	}

	private void DoScrolling()
	{
		float axis = InputManager.GetAxis(InputActions.Vertical);
		// Dead zone: axis values below 0.2 in magnitude are ignored.
		if (Mathf.Abs(axis) < 0.2f)
		{
			return;
		}

		axis *= Time.deltaTime;

		// Converts a speed of 600 layout units per second into normalized scroll units. With 1200
		// units of overflow, move is 0.5 per second at full tilt.
		float maxHeight = Scroll.content.rect.height - Scroll.viewport.rect.height;
		float move = 600.0f / maxHeight;
		float v = Scroll.verticalNormalizedPosition;
		v += move * axis;
		v = Mathf.Clamp01(v);
		Scroll.verticalNormalizedPosition = v;
	}

	private void InitializeCards()
	{
		foreach (UnitInfoCard card in CardsRoot.GetComponentsInChildren<UnitInfoCard>())
		{
			if (card.Employee.IsDead)
			{
				Destroy(card.gameObject);
				cops.Remove(card.Employee);
			}
		}

		foreach (var cop in GameManager.State.Employees.Employees)
		{
			if (cop.IsDead)
			{
				continue;
			}

			if (cops.Contains(cop))
			{
				continue;
			}

			AddCop(cop);
		}

		// 1 is the top of a vertical ScrollRect, so the list reopens scrolled to the start.
		Scroll.verticalNormalizedPosition = 1.0f;
	}

	private void AddCop(Employee cop)
	{
		UnitInfoCard card = Instantiate(CardPrefab);
		card.transform.SetParent(CardsRoot, false);
		card.Initialize(cop, null, null);

		cops.Add(cop);
	}
}
