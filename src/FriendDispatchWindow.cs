/*
 * Dispatch window for a friend service. OnInitialize enables only the first MaxCops slots, and
 * ShouldBeSent refuses to send if any assigned employee does not need the service.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendDispatchWindow : DispatchWindowSingletone<FriendDispatchWindow>
{
	[SerializeField] private TMPro.TextMeshProUGUI ServiceName = null;

	#region Show Hide

	protected override void OnInitialize(Assignment assignment)
	{
		FriendAssignment a = assignment as FriendAssignment;
		ServiceName.text = a.Title;

		// With MaxCops 2 and four slots, slots 0 and 1 stay enabled and slots 2 and 3 are
		// disabled.
		for (int i = 0; i < Slots.Length; i++)
			Slots[i].IsSlotEnabled = i < a.MaxCops;
	}

	protected override bool ShouldBeSent()
	{
		List<Employee> friendlyEmployees = new List<Employee>();

		FriendAssignment assignment = Assignment as FriendAssignment;
		FriendServices service = assignment.Service;

		bool cureAlcoholism = service == FriendServices.Alcoholism;
		bool giveEnergy = service == FriendServices.Energy;
		Characteristics bonusCharacteristic = service.GetCharacteristics();

		foreach (Employee employee in Resources)
		{
			// An employee needs no help if the service's characteristic is already 3 or more, if
			// they are not alcoholic for a cure, or if their energy is at maximum for an energy
			// service.
			if ((bonusCharacteristic != Characteristics.None && employee.Stats[bonusCharacteristic] >= 3)
				|| (cureAlcoholism && !employee.Stats.IsAlcoholic)
				|| (giveEnergy && employee.Stats.Energy >= GameParametersDatabase.Instance.EmployeeMaxEnergy))
			{
				friendlyEmployees.Add(employee);
			}
		}

		if (friendlyEmployees.Count > 0)
		{
			BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(friendlyEmployees, assignment.Friend.RefuseMessage, true);
			return false;
		}

		return true;
	}
	#endregion
}
