/*
 * A coroutine shows the turn banner for one side: it activates the matching portrait and sets the
 * localized text and background colour. It then opens the window and closes it once two seconds
 * have passed and the window is fully open.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CompetitionTurnBanner : BaseWindowSingleton<CompetitionTurnBanner>
{
	[SerializeField]
	private TextMeshProUGUI Text;

	[SerializeField]
	private GameObject Jack;

	[SerializeField]
	private GameObject Carter;

	[SerializeField]
	private Image TextBackground;

	[SerializeField]
	private Color JackColor;

	[SerializeField]
	private Color CarterColor;

	public IEnumerator Show(bool jacksTurn)
	{
		Jack.SetActive(jacksTurn);
		Carter.SetActive(!jacksTurn);
		if (jacksTurn)
		{
			Text.text = TextDatabase.Localize("CompetitionNashsTurn");
			TextBackground.color = JackColor;
		}
		else
		{
			Text.text = TextDatabase.Localize("CompetitionCartersTurn");
			TextBackground.color = CarterColor;
		}
		Open();
		yield return new WaitForSeconds(2f);
		yield return new WaitUntil(() => CompletelyOpen);
		Close();
	}

	/// <summary>
	/// Opening and closing play their own slide sounds in place of the base ones.
	/// </summary>
	protected override void PlayOpenSound()
	{
		SoundEffectManager.PlaySound("CarterCompetitionSlideIn");
	}

	protected override void PlayCloseSound()
	{
		SoundEffectManager.PlaySound("CarterCompetitionSlideOut");
	}
}
