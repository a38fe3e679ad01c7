/*
 * Lays out UnitInfoCard children in a fixed-size grid inside a RectTransform and animates between
 * the full grid and a compacted view of the selected cards. AddItem puts each card in the next
 * slot and records that slot in initialPositions, whose indices match cards. ShowSelected fills
 * finalPositions, slides selected cards into the first slots in list order while resizing the
 * container, then hides the rest. ShowAll plays the same movement backwards, so it relies on
 * finalPositions from an earlier ShowSelected. Both are coroutines that report completion through
 * their callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedGrid : MonoBehaviour
{
	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private ScrollRect Scroll;

	[SerializeField]
	private Vector2 CellSize = new Vector2(590f, 202f);

	[SerializeField]
	private Vector2 Spacing = new Vector2(30f, 30f);

	[SerializeField]
	private float Speed = 1f;

	private List<UnitInfoCard> cards = new List<UnitInfoCard>();

	private bool initialized;

	/// <summary>
	/// Cards per row, counted once by Initialize from the container width; every slot and height
	/// calculation divides by it.
	/// </summary>
	private int itemsInARow;

	private Vector2 topLeft;

	/// <summary>
	/// Frames left before LateUpdate reapplies the stored grid slots; AddItem restarts it at 2, so
	/// a burst of additions leads to one reapply.
	/// </summary>
	private int framesTillUpdatePositions = 2;

	private List<Vector2> initialPositions = new List<Vector2>();

	private List<Vector2> finalPositions = new List<Vector2>();

	public void AddItem(UnitInfoCard item)
	{
		cards.Add(item);
		RectTransform cardRect = item.GetComponent<RectTransform>();
		cardRect.sizeDelta = CellSize;
		item.transform.SetParent(RectTransform, worldPositionStays: false);
		SetInitialPosition(cards.Count - 1);
		// The height grows to cover the row of the newest card, while the width component stays 0.
		RectTransform.sizeDelta = new Vector2(0f, GetSize(cards.Count - 1));
		framesTillUpdatePositions = 2;
	}

	public IEnumerator ShowSelected(Action callback)
	{
		int numSelected = CalculateFinalPositions();
		foreach (UnitInfoCard card in cards)
		{
			if (!card.CardIsSelected)
			{
				card.Interactable = false;
			}
		}
		float startSize = RectTransform.sizeDelta.y;
		// With no selected cards GetSize(-1) still gives one row, because -1 / itemsInARow
		// truncates to 0.
		float finalSize = GetSize(numSelected - 1);
		float t = 0f;
		while (t < 1f)
		{
			t = Mathf.Clamp01(t + Time.deltaTime * Speed);
			// Moves the scroll view toward 1, its top, at the same rate as t; with Speed 1 the
			// animation takes about one second.
			Scroll.verticalNormalizedPosition = Mathf.Clamp01(Scroll.verticalNormalizedPosition + Time.deltaTime * Speed);
			RectTransform.sizeDelta = new Vector2(0f, Mathf.Lerp(startSize, finalSize, t));
			for (int i = 0; i < cards.Count; i++)
			{
				UnitInfoCard unitInfoCard = cards[i];
				if (unitInfoCard.CardIsSelected)
				{
					unitInfoCard.transform.localPosition = Vector2.Lerp(initialPositions[i], finalPositions[i], t);
				}
			}
			yield return null;
		}
		yield return new WaitForSeconds(0.25f);
		foreach (UnitInfoCard card2 in cards)
		{
			if (!card2.CardIsSelected)
			{
				card2.gameObject.SetActive(value: false);
			}
		}
		yield return null;
		callback();
	}

	public IEnumerator ShowAll(Action callback)
	{
		float startSize = RectTransform.sizeDelta.y;
		float finalSize = GetSize(cards.Count - 1);
		float t = 0f;
		bool enabledCards = false;
		while (t < 1f)
		{
			t = Mathf.Clamp01(t + Time.deltaTime * Speed);
			Scroll.verticalNormalizedPosition = Mathf.Clamp01(Scroll.verticalNormalizedPosition + Time.deltaTime * Speed);
			RectTransform.sizeDelta = new Vector2(0f, Mathf.Lerp(startSize, finalSize, t));
			for (int i = 0; i < cards.Count; i++)
			{
				UnitInfoCard unitInfoCard = cards[i];
				if (unitInfoCard.CardIsSelected)
				{
					unitInfoCard.transform.localPosition = Vector2.Lerp(finalPositions[i], initialPositions[i], t);
				}
			}
			// Hidden cards come back at the halfway point, while the selected ones are still
			// moving to their grid slots.
			if (t > 0.5f && !enabledCards)
			{
				enabledCards = true;
				foreach (UnitInfoCard card in cards)
				{
					if (!card.CardIsSelected)
					{
						card.gameObject.SetActive(value: true);
						card.Interactable = true;
					}
				}
			}
			yield return null;
		}
		yield return null;
		callback();
	}

	private void LateUpdate()
	{
		framesTillUpdatePositions--;
		if (framesTillUpdatePositions == 0)
		{
			UpdatePositions();
		}
	}

	private void UpdatePositions()
	{
		for (int i = 0; i < cards.Count; i++)
		{
			cards[i].transform.localPosition = initialPositions[i];
		}
	}

	private void SetInitialPosition(int index)
	{
		Initialize();
		Vector2 positionForIndex = GetPositionForIndex(index);
		cards[index].transform.localPosition = positionForIndex;
		initialPositions.Add(positionForIndex);
	}

	private int CalculateFinalPositions()
	{
		int selectedCount = 0;
		for (int i = 0; i < cards.Count; i++)
		{
			if (finalPositions.Count <= i)
			{
				finalPositions.Add(Vector2.zero);
			}
			UnitInfoCard unitInfoCard = cards[i];
			if (unitInfoCard.CardIsSelected)
			{
				finalPositions[i] = GetPositionForIndex(selectedCount);
				selectedCount++;
			}
			else
			{
				finalPositions[i] = initialPositions[i];
			}
		}
		return selectedCount;
	}

	private Vector2 GetPositionForIndex(int index)
	{
		int row = index / itemsInARow;
		int column = index % itemsInARow;
		Vector2 result = topLeft;
		// With 2 per row and default sizes, index 3 is row 1, column 1: (295 + 620, -101 - 232) =
		// (915, -333).
		result.x += (float)column * (CellSize.x + Spacing.x);
		result.y -= (float)row * (CellSize.y + Spacing.y);
		return result;
	}

	private float GetSize(int lastIndex)
	{
		int lastRow = lastIndex / itemsInARow;
		// Rows times cell height plus the gaps between rows: lastIndex 4 with 2 per row gives 3 ×
		// 202 + 2 × 30 = 666.
		return (float)(lastRow + 1) * CellSize.y + (float)lastRow * Spacing.y;
	}

	private void Initialize()
	{
		if (!initialized)
		{
			initialized = true;
			// Counts the cells that fit, subtracting a cell and one gap after each: width 1240
			// fits one (620 left), then another (0 left), giving 2.
			for (float remainingWidth = RectTransform.rect.width; remainingWidth >= CellSize.x; remainingWidth -= CellSize.x + Spacing.x)
			{
				itemsInARow++;
			}
			// Slot positions are cell centres, with y decreasing downwards from the container's
			// local origin.
			topLeft = new Vector2(CellSize.x / 2f, (0f - CellSize.y) / 2f);
		}
	}
}
