/*
 * Shows a ring above a unit that animates a stat from its old value to its new one. Initialize
 * sets the starting fill and shows the marker, UpdateStats animates it, and OnAnimationEnded hides
 * it and calls back.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StatChangeMarker : MonoBehaviour
{
	[SerializeField] private RectTransform RectTransform = null;
	[SerializeField] private Image Ring = null;
	[SerializeField] private bool Reversed;
	[SerializeField] private float Speed = 1.0f;
	[SerializeField] private Sprite[] Rings = null;

	private Action callback;
	private float oldFill;
	private float newFill;

	private UnitOverlayInfoManager manager;
	private Vector3 unitPosition;

	public void Initialize(int oldValue, int newValue, int fullValue, UnitOverlayInfoManager manager, Vector3 unitPosition, Action callback)
	{
		this.callback = callback;

		// Fills are fractions of fullValue: old 3, new 1 and full 4 give 0.75 and 0.25, or 0.25
		// and 0.75 when Reversed.
		oldFill = (float) oldValue / fullValue;
		newFill = (float) newValue / fullValue;

		// fullValue must be between 1 and Rings.Length.
		Ring.sprite = Rings[fullValue - 1];

		if (Reversed)
		{
			oldFill = 1.0f - oldFill;
			newFill = 1.0f - newFill;
		}

		Ring.fillAmount = oldFill;
		gameObject.SetActive(true);

		this.manager = manager;
		this.unitPosition = unitPosition;
		UpdatePosition();
	}

	private void Update()
	{
		UpdatePosition();
	}

	private void UpdatePosition()
	{
		RectTransform.anchoredPosition = manager.GetMarkerPosition(unitPosition) + new Vector2(0, 30);
	}

	public void UpdateStats()
	{
		StartCoroutine(AnimateRing());
	}

	private IEnumerator AnimateRing()
	{
		// Reversed rings only grow and others only shrink; if the new fill lies the other way, the
		// loop is skipped and the fill jumps straight to it.
		if (Reversed)
		{
			while (Ring.fillAmount < newFill)
			{
				Ring.fillAmount += Time.deltaTime * Speed;
				yield return null;
			}
		}
		else
		{
			while (Ring.fillAmount > newFill)
			{
				Ring.fillAmount -= Time.deltaTime * Speed;
				yield return null;
			}
		}

		Ring.fillAmount = newFill;
	}

	public void OnAnimationEnded()
	{
		gameObject.SetActive(false);

		var c = callback;
		// Cleared before the call so the callback runs once.
		callback = null;

		if (c != null)
			c();
	}
}
