/*
 * Shows each side's competition tab total as the earlier count plus the amount gained since then.
 * ChangeJacksNumber and ChangeCatersNumber replace the shown counts with the current totals.
 * Initialize must run first, because ContinueAnimationWith reads the gain that it stores.
 */
using TMPro;
using UnityEngine;

public class CompetitionTotalResults : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI JacksTabs;

	[SerializeField]
	private TextMeshProUGUI JacksAddition;

	[SerializeField]
	private TextMeshProUGUI CartersTabs;

	[SerializeField]
	private TextMeshProUGUI CartersAddition;

	[SerializeField]
	private Animator Animator;

	private int jacksAdditionTabs;

	public void Initialize(int jackPreviousTabs, int carterPreviousTabs)
	{
		JacksTabs.text = jackPreviousTabs.ToString();
		// Gain since the snapshot: an earlier 5 and a current 8 gives "+3"; a gain of 0 leaves the
		// text empty.
		jacksAdditionTabs = GameManager.State.Jack.CompetitionTabs - jackPreviousTabs;
		if (jacksAdditionTabs == 0)
		{
			JacksAddition.text = string.Empty;
		}
		else
		{
			JacksAddition.text = "+" + (GameManager.State.Jack.CompetitionTabs - jackPreviousTabs);
		}
		CartersTabs.text = carterPreviousTabs.ToString();
		CartersAddition.text = "+" + (GameManager.State.Jack.CarterCompetitionTabs - carterPreviousTabs);
	}

	/// <summary>
	/// Restarts the "Enter" state on layer 0 at the given point, but only when Jack gained no tabs.
	/// </summary>
	public void ContinueAnimationWith(float normalizedTime)
	{
		if (jacksAdditionTabs == 0)
		{
			Animator.Play("Enter", 0, normalizedTime);
		}
	}

	public void ChangeJacksNumber()
	{
		JacksTabs.text = GameManager.State.Jack.CompetitionTabs.ToString();
	}

	public void ChangeCatersNumber()
	{
		CartersTabs.text = GameManager.State.Jack.CarterCompetitionTabs.ToString();
	}
}
