/*
 * Dispatch window for a cure-alcoholism assignment. OnInitialize keeps the assignment and shows
 * its title, and ShouldBeSent copies the driver and passenger from the two slots into it before
 * deciding.
 */
using UnityEngine;

public class CureAlcoholismDispatchWindow : DispatchWindowSingletone<CureAlcoholismDispatchWindow>
{
	[SerializeField] private ResourceSlot DriverSlot = null;
	[SerializeField] private ResourceSlot PassengerSlot = null;
	[SerializeField] private TMPro.TextMeshProUGUI ServiceName = null;

	private CureAlcoholismAssignment cureAssignment;

	#region Show Hide

	protected override void OnInitialize(Assignment assignment)
	{
		cureAssignment = assignment as CureAlcoholismAssignment;
		ServiceName.text = cureAssignment.Title;
	}

	protected override bool ShouldBeSent()
	{
		cureAssignment.Driver = DriverSlot.Card.Resource as Employee;
		cureAssignment.Passenger = PassengerSlot.Card.Resource as Employee;

		// A passenger who is not alcoholic blocks the dispatch, and the friend's refuse message is
		// shown instead.
		if (!cureAssignment.Passenger.Stats.IsAlcoholic)
		{
			BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(cureAssignment.Passenger, cureAssignment.Friend.RefuseMessage, true);
			return false;
		}

		return true;
	}
	#endregion
}
