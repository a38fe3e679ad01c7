/*
 * Runs an interrogation scene. Show or ShowTieInterrogation loads the backgrounds and question
 * packs, and opening the window starts a flickering-light coroutine and InterrogateCoroutine. That
 * coroutine waits for the dossier window to close, then offers each pack's unused questions as
 * buttons and waits for a choice; the first wrong answer ends the run. ShowAnswer sets
 * selectedQuestion only after the player dismisses the answer, and that is what lets the loop go
 * on. A regular interrogation reports Success or Fail and returns to the GangScreen through the
 * result window. The tie variant fades out and runs its close callback instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GangInterrogationScreen : BaseWindowSingleton<GangInterrogationScreen>
{
	[SerializeField]
	Image InterrogationImageLit;

	[SerializeField]
	Image InterrogationImageUnlit;

	[SerializeField]
	GangInterrogationAnswerItem Answer;

	[SerializeField]
	InterrogationOptions Options;

	[SerializeField]
	ListHint Hint;

	GangInterrogation interrogation;
	Action closeCallback;

	bool isTieInterrogation = false;
	string gangMemberName;

	List<GangInterrogationQuestionPack> questionPacks;
	GangInterrogationQuestion selectedQuestion;

	/// <summary>
	/// Lets only the first pack show the "..." placeholder; later packs keep the previous answer on
	/// screen while their questions appear.
	/// </summary>
	bool firstQuestion = false;

	public void Show(GangInterrogation interrogation)
	{
		this.interrogation = interrogation;
		// Only the flag is reset here; closeCallback is used only by the tie variant.
		isTieInterrogation = false;

		InterrogationImageLit.sprite = GangMemberDatabase.GetInterrogationBackground(interrogation.Gang.Id, interrogation.GangMember.HierarchyIndex, true);
		InterrogationImageUnlit.sprite = GangMemberDatabase.GetInterrogationBackground(interrogation.Gang.Id, interrogation.GangMember.HierarchyIndex, false);

		questionPacks = interrogation.QuestionPacks;
		gangMemberName = interrogation.Name;

		Open();
	}

	public void ShowTieInterrogation(Action callback)
    {
		closeCallback = callback;
		isTieInterrogation = true;

		InterrogationImageLit.sprite = GangMemberDatabase.GetInterrogationBackground("TIE", 1, true);
		InterrogationImageUnlit.sprite = GangMemberDatabase.GetInterrogationBackground("TIE", 1, false);

		questionPacks = new List<GangInterrogationQuestionPack>();
		// The tie variant always builds packs 1 and 2.
		for (int i = 1; i <= 2; i++)
        {
			questionPacks.Add(new GangInterrogationQuestionPack(i));
        }

		gangMemberName = TextDatabase.Localize("TIE_1_NAME");

		Open();
	}

	protected override void OnOpen()
    {
		MusicManager.Instance.PauseMusic(1f);

		ScreenFade.FadeIn();

		StartCoroutine(BlinkingBulb());

		StartCoroutine(InterrogateCoroutine());
	}

	protected override void OnClose()
    {
		MusicManager.Instance.ResumeMusic(1f);
    }

	IEnumerator InterrogateCoroutine()
    {
		yield return new WaitWhile(() => BaseWindowSingleton<GangInterrogationDossier>.Instance.IsOpen);

		// Main questions
		bool interrogationFailed = false;
		firstQuestion = true;
		for (int i = 0; i < questionPacks.Count; i++)
        {
			var pack = questionPacks[i];
			// ShowQuestions runs alongside this loop. The loop only waits for selectedQuestion,
			// which a button's ShowAnswer sets.
			StartCoroutine(ShowQuestions(pack));

			// Reset before the wait, so the previous pack's choice cannot satisfy it at once.
			selectedQuestion = null;
			yield return new WaitUntil(() => selectedQuestion != null);
        
			// For example, with three packs answered right and then wrong, the loop stops after
			// the second pack with interrogationFailed true, and the third pack is never shown.
			if (selectedQuestion.IsRight)
            {
                continue;
            }

            interrogationFailed = true;
            break;
        }

        Answer.Hide();
		yield return new WaitForSeconds(0.5f);

		// The tie variant skips Success and Fail reporting, whatever the answers were.
		if (isTieInterrogation)
        {
            yield return FinishTieInterrogationCoroutine();
            yield break;
        }

        if (!interrogationFailed)
        {
            interrogation.Success();
            BaseWindowSingleton<InterrogationResultWindow>.Instance.Show(
                success: true,
                description: TextDatabase.Localize("InterrogationSuccessMessage"),
                callback: () => StartCoroutine(ShowGangScreenCoroutine(true)));
        }
        else
        {
            interrogation.Fail();
            BaseWindowSingleton<InterrogationResultWindow>.Instance.Show(
                success: false,
                description: TextDatabase.Localize("InterrogationFailMessage"),
                callback: () => StartCoroutine(ShowGangScreenCoroutine(false)));
        }
    }

    IEnumerator ShowQuestions(GangInterrogationQuestionPack pack)
    {
		if (firstQuestion)
        {
			Answer.Show(gangMemberName, "...");
			firstQuestion = false;
        }

		yield return new WaitForSeconds(0.5f);

        // Add questions
        foreach (var question in pack)
        {
            // Skips questions already answered; ShowAnswer sets IsUsed.
            if (question.IsUsed) continue;

            AddQuestion(question);
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(0.5f);

        // Wait until focus back
        yield return new WaitUntil(() => HasFocus);

        // Select first option
        Options.SelectList();

        Hint.ShowSelectHint();
    }

    void AddQuestion(GangInterrogationQuestion question)
    {
        Options.AddNewButton(question.Question, () => StartCoroutine(ShowAnswer(question)));
    }

    IEnumerator ShowAnswer(GangInterrogationQuestion question)
    {
		Hint.HideHints();

		// Marked used, so ShowQuestions skips this question whenever the pack is listed again.
		question.IsUsed = true;

		Answer.Show(gangMemberName, question.Answer);

        yield return new WaitForSeconds(0.75f);

		Hint.ShowContinueHint();
		// The answer stays up until the window has focus and any button is pressed.
		yield return new WaitUntil(() => HasFocus && InputManager.AnyButtonDown);

        Hint.HideHints();
        Options.ExitAllButtons();
		yield return new WaitForSeconds(0.5f);
		Options.ClearButtons();

		// Set last: this releases InterrogateCoroutine's wait only after the buttons are cleared,
		// so the next pack's buttons never mix with these.
		selectedQuestion = question;
    }

	IEnumerator ShowGangScreenCoroutine(bool successfull)
	{
		ScreenFade.FadeOut();
		yield return new WaitForSeconds(0.5f);
		Close();
		// Passing a null callback keeps GangScreen's earlier callback, because InterrogateMember
		// set closingToOpenAnotherScreen. successfull decides whether GangScreen queues the next
		// investigation.
		BaseWindowSingleton<GangScreen>.Instance.Show(interrogation.Gang, null, successfull);
		yield return new WaitForSeconds(0.5f);
		ScreenFade.FadeIn();
	}

	IEnumerator FinishTieInterrogationCoroutine()
	{
		ScreenFade.FadeOut();
		yield return new WaitForSeconds(0.5f);
		Close();
		yield return new WaitForSeconds(0.5f);

		// Cleared before the call and invoked without a check, so ShowTieInterrogation must have
		// received a non-null callback.
		var call = closeCallback;
		closeCallback = null;
		call();

		ScreenFade.FadeIn();
	}

	IEnumerator BlinkingBulb()
    {
		float lastBlink = 0f;
		int blinksInARow = 0;

		while(true)
        {
			float chance;

			// The chance of a blink each frame is 2% within 0.3 s of the last blink, zero from 0.3
			// to 2 s, and 0.1% after that. This gives short bursts of blinks separated by quiet
			// gaps.
			if (lastBlink < 0.3f)
            {
				chance = 0.02f;
			}
			else if (lastBlink < 2f)
            {
				chance = 0f;
			}
			else
            {
				chance = 0.001f;
			}

			if (UnityEngine.Random.value < chance)
            {
				// Blink
				InterrogationImageUnlit.color = Color.white;
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.05f, 0.15f));
				// Each blink holds the bulb fully lit for 0.05 to 0.15 s, then restarts the timer.
				lastBlink = 0f;
				blinksInARow++;
            }
			else
            {
				// Blinking with all sin waves
				var s = Time.time * 15f;
				// The three sines sum to at most ±3, so v stays within ±0.1 and alpha stays
				// between 0 and 0.2.
				var v = (Mathf.Sin(s) + Mathf.Sin(s / 2.7f) + Mathf.Sin(s / 7f)) / 30f;
				InterrogationImageUnlit.color = new Color(1f, 1f, 1f, v + 0.1f);
            }

			lastBlink += Time.deltaTime;
			if (lastBlink > 0.3f)
            {
				blinksInARow = 0;
            }

			// After two blinks in a row, lastBlink jumps to 0.3 s. That enters the zero-chance
			// window and ends the burst, and the next frame's time step pushes it past 0.3, which
			// resets the count.
			if (blinksInARow > 1)
            {
				lastBlink = 0.3f;
            }

			yield return null;
        }
    }

	[ContextMenu("Test")]
	void Test()
    {
		var gang = new Gang();
		gang.Initialize(GangDatabase.Instance.Items[0].Id);

		Show(new GangInterrogation(gang.Members[0]));
	}
}
