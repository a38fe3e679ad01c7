/*
 * Opens the competition totals window, shows the current competition day and passes the earlier
 * tab counts to CompetitionTotalResults. It then waits for Submit or the left mouse button before
 * playing the exit animation. The cursor fades out on open and fades back in from OnClose.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CompetitionTotalResultWindow : BaseWindowSingleton<CompetitionTotalResultWindow>
{
	[SerializeField]
	private Animator BannerAnimator;

	[SerializeField]
	private TextMeshProUGUI DayNumber;

	[SerializeField]
	private CompetitionTotalResults Results;

	public IEnumerator Show(int jackPreviousTabs, int carterPreviousTabs)
	{
		Open();
		CustomCursor.FadeOut();
		// The competition day is counted from 1: day 10 with a start day of 8 shows 3/7.
		DayNumber.text = $"<color=#CF5D28>{GameManager.State.Day - GameParametersDatabase.Instance.CompetitionStartDay + 1}</color>/7";
		Results.Initialize(jackPreviousTabs, carterPreviousTabs);
		BannerAnimator.SetTrigger("Enter");
		yield return new WaitForSeconds(2.5f);
		yield return new WaitUntil(() => CompletelyOpen);
		yield return new WaitUntil(() => InputManager.GetButton(InputActions.Submit) || InputManager.GetMouseButton(0));
		BannerAnimator.SetTrigger("Exit");
		SoundEffectManager.PlaySound("UIWindowClose");
		// Close is scheduled one second later, but the coroutine ends right away, so a caller
		// resumes before the window has closed.
		CoroutineScheduler.Invoke(delegate
		{
			Close();
		}, 1f);
	}

	protected override void OnClose()
	{
		CustomCursor.FadeIn();
	}

	protected override void PlayOpenSound()
	{
	}

	protected override void PlayCloseSound()
	{
	}
}
