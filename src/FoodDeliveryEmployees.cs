/*
 * Gives each listed employee a food preference index. Indexes are drawn uniquely from -24 to 24,
 * skipping any shown before, and each pick is recorded so later calls don't repeat it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FoodDeliveryEmployees : MonoBehaviour
{
	public void Initialize(List<Employee> employees)
	{
		System.Random random = new System.Random();
		int index = 0;

		List<int> foodIndexesList = new List<int>();
		// Zero marks no preference, so it is excluded together with four fixed values and every
		// index already shown.
		for (int i = -24; i <= 24; i++)
		{
			if (GameManager.State.Employees.ShowedFoodPreferences.Contains(i))
			{
				continue;
			}
			if (i == 0)
			{
				continue;
			}
			if (i == 21 || i == 17)
			{
				continue;
			}
			if (i == -18 || i == -24)
			{
				continue;
			}
			foodIndexesList.Add(i);
		}

		foreach (Employee employee in employees)
		{
			double randomNumber = random.NextDouble();
			// Each employee gets a preference with a 0.75 chance, up to six per call and while
			// indexes remain; all others get 0.
			if (randomNumber < 0.75 && index < 6 && foodIndexesList.Count > 0)
			{
				int randomFood = foodIndexesList.PopRandomItem();

				employee.FoodPreferenceIndex = randomFood;
				GameManager.State.Employees.ShowedFoodPreferences.Add(randomFood);

				index++;
			}
			else
			{
				employee.FoodPreferenceIndex = 0;
			}
		}
	}
}
