/*
 * Shows health as a row of bar images, starting from 5 points and enabling or disabling images to
 * match each new value given to ChangeHealth.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealthBar : MonoBehaviour
{
	[SerializeField]
	private List<GameObject> Bars;

	private int healthPoints;

	private void Awake()
	{
		healthPoints = 5;
	}

	public void ChangeHealth(int newValue)
	{
		int change = newValue - healthPoints;
		if (change > 0)
		{
			AddHealthPoints(change);
		}
		else
		{
			// A zero or negative change lands here. Example: going from 5 to 3 gives -2 and hides
			// the images from the end down to index 3.
			SubstractHealthPoints(change);
		}
	}

	private void AddHealthPoints(int change)
	{
		healthPoints += change;
		for (int i = 0; i < healthPoints; i++)
		{
			Bars[i].SetActive(value: true);
			Bars[i].GetComponent<Image>().enabled = true;
		}
	}

	private void SubstractHealthPoints(int change)
	{
		healthPoints += change;
		for (int i = Bars.Count - 1; i >= healthPoints; i--)
		{
			Bars[i].GetComponent<Image>().enabled = false;
		}
	}
}
