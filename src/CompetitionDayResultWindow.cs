/*
 * A coroutine opens the daily competition result window and uses jackWins to pick the winner and
 * loser texts and the animator trigger. It closes the window once two seconds have passed and the
 * window is fully open.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class CompetitionDayResultWindow : BaseWindowSingleton<CompetitionDayResultWindow>
{
	[SerializeField]
	private Animator ResultAnimator;

	[SerializeField]
	private TextMeshProUGUI WinnerText;

	[SerializeField]
	private TextMeshProUGUI LoserText;

	public IEnumerator Show(bool jackWins)
	{
		Open();
		if (jackWins)
		{
			WinnerText.text = TextDatabase.Localize("NashWins");
			LoserText.text = TextDatabase.Localize("CarterLoses");
			ResultAnimator.SetTrigger("JackWins");
		}
		else
		{
			WinnerText.text = TextDatabase.Localize("CarterWins");
			LoserText.text = TextDatabase.Localize("NashLoses");
			ResultAnimator.SetTrigger("CarterWins");
		}
		yield return new WaitForSeconds(2f);
		yield return new WaitUntil(() => CompletelyOpen);
		Close();
	}

	/// <summary>
	/// Left empty so that opening plays no sound.
	/// </summary>
	protected override void PlayOpenSound()
	{
	}
}
