/*
 * After a two-second delay, opens food selection for the current shift's employees who are not
 * reserved for assault. On the configured start day it first shows an introductory message and
 * then a message from a random eligible employee. The final close callback leads into the same
 * selection screen.
 */
using System.Collections;
using UnityEngine;

public class FoodDeliveryScreen : MonoBehaviour
{
	[SerializeField]
	private Animator ScreenBlur;
	[SerializeField]
	private Animator CardList;
	[SerializeField]
	private FoodDeliveryEmployees Employees;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(2f);

		if (GameManager.State.Day == GameParametersDatabase.Instance.FoodDeliveryStartDay)
		{
			string title = TextDatabase.Localize("FoodDeliveryStartTitle");
			string sender = TextDatabase.Localize("FoodDeliveryStartSender");
			string message = TextDatabase.Localize("FoodDeliveryStartMessage");
			BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, sender, message, AssetCategory.Messages, "FoodDeliveryStart", null, MessageItemTypes.Generic, () =>
			{
				// The random employee comes from the same filter ShowFoodScreen uses, so the
				// employee who asks is one of the employees offered food.
				Employee copAsking = GameManager.State.Employees.CurrentShift.FindAll(cop => !cop.IsReservedForAssult).GetRandomItem();

				BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(copAsking, TextDatabase.Localize("FoodDeliveryRandomCopMessage"), true, () =>
				{
					ShowFoodScreen();
				});
			});
		}
		else
		{
			ShowFoodScreen();
		}
	}

	private void ShowFoodScreen()
	{
		var activeForces = GameManager.State.Employees.CurrentShift.FindAll(e => !e.IsReservedForAssult);
		// Preferences are assigned before the selection screen receives the same list, so it sees
		// the new indexes.
		Employees.Initialize(activeForces);

		BaseWindowSingleton<FoodSelectionScreen>.Instance.Show(activeForces);

		OverlayCardList.Instance.Open(true);
		// The card overlay is filtered to employees who are not reserved for assault, matching the
		// list passed to the selection screen.
		OverlayCardList.Instance.FilterCards(r => r is Employee employee && !employee.IsReservedForAssult, r => true);
	}
}
