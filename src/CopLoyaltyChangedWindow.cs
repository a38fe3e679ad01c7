/*
 * Shows a cop's loyalty change, with the portrait before and after. A request made while the
 * window is open is queued by chaining it onto the close callback. Close is ignored until the
 * window has been completely open for 0.5 seconds. On first use a tutorial is shown, and the
 * change animation plays after it is dismissed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CopLoyaltyChangedWindow : BaseWindowSingleton<CopLoyaltyChangedWindow>
{
	[SerializeField]
	private TextMeshProUGUI FirstName;

	[SerializeField]
	private TextMeshProUGUI Surname;

	[SerializeField]
	private TextMeshProUGUI Message;

	[SerializeField]
	private Image OldLoyaltyPortrait;

	[SerializeField]
	private Image NewLoyaltyPortrait;

	[SerializeField]
	private Animator LoyaltyChangeAnimator;

	private Action closeCallback;

	private float time;

	public void Show(Employee cop, Action callback = null)
	{
		// While open, the request is chained onto the current close callback: on close, the
		// earlier callback runs and this cop is shown next.
		if (IsOpen)
		{
			Action previousCall = closeCallback;
			closeCallback = delegate
			{
				if (previousCall != null)
				{
					previousCall();
				}
				Show(cop, callback);
			};
			return;
		}
		closeCallback = callback;
		FirstName.text = cop.FirstName;
		Surname.text = cop.Surname;
		// The replacement ID, when set, picks the portrait set in place of the cop's own ID.
		string employeeID = ((!string.IsNullOrEmpty(cop.ReplacementId)) ? cop.ReplacementId : cop.Id);
		// The boolean passed to GetEmployeePortraitBig is swapped between the two images, so a cop
		// turning loyal goes from the false portrait to the true one, and the reverse when turning
		// disloyal.
		if (cop.Stats.IsLoyal)
		{
			Message.text = string.Format(TextDatabase.Localize("CopTurnedLoyalMessage"), cop.FullName);
			OldLoyaltyPortrait.sprite = EmployeeDatabase.Instance.GetEmployeePortraitBig(employeeID, false, cop.UniformIndex);
			NewLoyaltyPortrait.sprite = EmployeeDatabase.Instance.GetEmployeePortraitBig(employeeID, true, cop.UniformIndex);
		}
		else
		{
			Message.text = string.Format(TextDatabase.Localize("CopTurnedDisloyalMessage"), cop.FullName);
			OldLoyaltyPortrait.sprite = EmployeeDatabase.Instance.GetEmployeePortraitBig(employeeID, true, cop.UniformIndex);
			NewLoyaltyPortrait.sprite = EmployeeDatabase.Instance.GetEmployeePortraitBig(employeeID, false, cop.UniformIndex);
		}
		time = 0f;
		Open();
	}

	protected override void OnOpen()
	{
		// The Play trigger waits for the tutorial to be dismissed, or fires at once if it was
		// already seen.
		ShowTutorial(delegate
		{
			LoyaltyChangeAnimator.SetTrigger("Play");
		});
	}

	protected override void Update()
	{
		if (base.CompletelyOpen)
		{
			time += Time.deltaTime;
		}
	}

	public override void Close()
	{
		// A close before the window is completely open, or within 0.5 seconds after, does nothing,
		// so the change cannot be skipped by accident.
		if (!(time < 0.5f) && base.CompletelyOpen)
		{
			Animator.SetBool("Next", true);
			base.Close();
		}
	}

	protected override void OnClose()
	{
		Action action = closeCallback;
		// Clearing the callback before running it lets a queued Show, which reopens this window,
		// store its own callback.
		closeCallback = null;
		if (action != null)
		{
			action();
		}
	}

	private void ShowTutorial(Action callback)
	{
		if (!GameSettings.Current.Tutorial.LoyaltyTutorial)
		{
			BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true);
			BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("LoyaltyTutorial"), TutorialArrows.None, new Vector2(0f, 0f), false, delegate
			{
				GameSettings.Current.Tutorial.LoyaltyTutorial = true;
				GameSettings.Current.Save();
				BaseWindowSingleton<TutorialMessageWindow>.Instance.Close(callback);
			});
		}
		else
		{
			callback();
		}
	}

	[ContextMenu("Test")]
	private void Test()
	{
		Show(GameManager.State.Employees[0]);
	}
}
