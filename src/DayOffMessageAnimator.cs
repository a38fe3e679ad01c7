/*
 * Animates a day-off request panel from the employee's message to their answer. ShowMessage sizes
 * the message to its text and collapses the answer. ShowAnswer then starts a coroutine that
 * cross-fades the two layout heights over half a second and fades the message out. After that, the
 * answer fades in over a quarter second.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DayOffMessageAnimator : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI MessageText;

	[SerializeField]
	private LayoutElement MessageElement;

	[SerializeField]
	private CanvasGroup MessageGroup;

	[SerializeField]
	private TextMeshProUGUI AnswerText;

	[SerializeField]
	private LayoutElement AnswerElement;

	[SerializeField]
	private CanvasGroup AnswerGroup;

	public void ShowMessage()
	{
		// Forcing the mesh update makes preferredHeight reflect text that was just assigned.
		MessageText.ForceMeshUpdate();
		MessageElement.preferredHeight = MessageText.preferredHeight;
		MessageGroup.alpha = 1.0f;

		AnswerElement.preferredHeight = 0.0f;
		AnswerGroup.alpha = 0.0f;
	}

	public void ShowAnswer()
	{
		StartCoroutine(ShowAnsweCoroutine());
	}

	private IEnumerator ShowAnsweCoroutine()
	{
		float messageHeight = MessageText.preferredHeight;
		AnswerText.ForceMeshUpdate();
		float answerHeight = AnswerText.preferredHeight;

		float t = 0.0f;
		while (t < 1.0f)
		{
			// t advances by 2 per second, so the height swap takes 0.5 s. At t = 0.25 the message
			// is at 75% height with alpha 0.5, and the answer is at 25% height.
			t = Mathf.Clamp01(t + Time.deltaTime * 2.0f);

			// Doubling t makes the message fully transparent halfway through, since Lerp clamps
			// its input at 1.
			MessageGroup.alpha = Mathf.Lerp(1.0f, 0.0f, t * 2.0f);
			MessageElement.preferredHeight = messageHeight * (1.0f - t);
			AnswerElement.preferredHeight = answerHeight * t;
			yield return null;
		}

		while (AnswerGroup.alpha < 1.0f)
		{
			AnswerGroup.alpha = Mathf.Clamp01(AnswerGroup.alpha + Time.deltaTime * 4.0f);
			yield return null;
		}
	}
}
