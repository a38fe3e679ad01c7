/*
 * Moves focus among the food blocks in a row, wrapping at both ends. Every block is scaled down
 * before the focused one is scaled up.
 */
using UnityEngine;

public class FoodDeliveryRow : MonoBehaviour
{
	[SerializeField]
	private FoodDeliveryBlock[] Blocks;

	[SerializeField]
	private int focusIndex;

	private void Start()
	{
		focusIndex = 0;
		Blocks[focusIndex].ScaleUp();
	}

	public void Next()
	{
		// Focus wraps over indexes 0 to 3: Next from 3 goes to 0, and Prev from 0 goes to 3.
		if (focusIndex < 3)
		{
			focusIndex = focusIndex + 1;
		}
		else
		{
			focusIndex = 0;
		}

		foreach (FoodDeliveryBlock block in Blocks)
		{
			block.ScaleDown();
		}

		Blocks[focusIndex].ScaleUp();
	}

	public void Prev()
	{
		if (focusIndex > 0)
		{
			focusIndex = focusIndex - 1;
		}
		else
		{
			focusIndex = 3;
		}

		foreach (FoodDeliveryBlock block in Blocks)
		{
			block.ScaleDown();
		}

		Blocks[focusIndex].ScaleUp();
	}
}
