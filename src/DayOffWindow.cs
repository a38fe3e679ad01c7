/*
 * Dialog in which an employee asks for a day off, and the player accepts or denies it. Show fills
 * the message from localized keys built from the employee's preset and reason index and opens the
 * window. Characters with a unique preset also get a one-shot question whose answer depends on
 * whether they are telling the truth. Closing by any path hands the accepted flag to the callback
 * given to Show.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DayOffWindow : BaseWindowSingleton<DayOffWindow>
{
	[SerializeField]
	private UnitInfoCard UnitInfo;

	[SerializeField]
	private TextMeshProUGUI Message;

	[SerializeField]
	private TextMeshProUGUI Answer;

	[SerializeField]
	private Button QuestionButton;

	[SerializeField]
	private TextMeshProUGUI QuestionText;

	[SerializeField]
	private DayOffMessageAnimator MessageAnimator;

	[SerializeField]
	private UIGroupNavigation ButtonsNavigation;

	private Employee cop;
	private bool accepted;

	private System.Action<bool> closeCallback;

	private bool askedQuestion;

	public void Show(Employee cop, System.Action<bool> callback)
	{
		closeCallback = callback;
		this.cop = cop;

		UnitInfo.Initialize(cop, null, null);

		askedQuestion = false;
		accepted = false;

		if (cop.HasUniqueCharacterPreset)
		{
			QuestionButton.gameObject.SetActive(true);
			QuestionButton.interactable = true;
			// {0:0000} pads the preset to four digits: preset 7 with reason 2 gives
			// "UREASON0007_2_TEXT".
			Message.text = TextDatabase.Localize(string.Format("UREASON{0:0000}_{1}_TEXT", cop.CharacterPreset, cop.DayOffReasonIndex));
			QuestionText.text = TextDatabase.Localize(string.Format("UREASON{0:0000}_{1}_QUESTION", cop.CharacterPreset, cop.DayOffReasonIndex));
		}
		else
		{
			QuestionButton.gameObject.SetActive(false);
			Message.text = TextDatabase.Localize(string.Format("REASON{0:0000}_TEXT", cop.DayOffReasonIndex));
		}

		Open();

		// Runs after the text is set so the animator measures the new message.
		MessageAnimator.ShowMessage();
	}

	public void AskQuestion()
	{
		// Only one question per Show; the flag is reset there.
		if (askedQuestion == true)
		{
			return;
		}

		QuestionButton.interactable = false;
		askedQuestion = true;

		if (cop.IsTellingTruthForDayOff == true)
		{
			Answer.text = TextDatabase.Localize(string.Format("UREASON{0:0000}_{1}_TRUTH", cop.CharacterPreset, cop.DayOffReasonIndex));
		}
		else
		{
			Answer.text = TextDatabase.Localize(string.Format("UREASON{0:0000}_{1}_LIE", cop.CharacterPreset, cop.DayOffReasonIndex));
		}

		MessageAnimator.ShowAnswer();
		ButtonsNavigation.SetDirty(1);
	}

	public void Accept()
	{
		accepted = true;
		Close();
	}

	public void Deny()
	{
		Close();
	}

	protected override void OnClose()
	{
		// The callback is cleared before it is invoked, so a second close cannot report twice.
		System.Action<bool> callback = closeCallback;
		closeCallback = null;

		if (callback != null)
		{
			callback(accepted);
		}
	}
}
