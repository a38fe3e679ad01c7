/*
 * Plays an objective banner in one of two layouts. The caller first fills in the text with
 * SetSingleObjective or SetMultipleObjective, which also records the layout, then calls Show.
 * OnAnimationFinished runs the callback and hides the banner.
 */
using System;
using UnityEngine;
using TMPro;

public class TacticsObjectiveBanner : MonoBehaviour
{
	[SerializeField] Animator Animator;
	[SerializeField] TextMeshProUGUI SingleObjective;
	[SerializeField] TextMeshProUGUI[] MultipleObjectives;
	bool isMultiple;
	Action callback;

	public void SetSingleObjective(string objective)
	{
		isMultiple = false;
		SingleObjective.text = objective;
	}

	public void SetMultipleObjective(params string[] objectives)
	{
		isMultiple = true;
		// Copies only as many objectives as there are labels, so extra strings are dropped and
		// unused labels keep their old text.
		for (int i = 0; i < objectives.Length && i < MultipleObjectives.Length; i++)
		{
			MultipleObjectives[i].text = objectives[i];
		}
    }

    public void Show(Action callback)
	{
		this.callback = callback;
        gameObject.SetActive(true);
        if (isMultiple)
            Animator.SetTrigger("ShowMultiple");
		else
			Animator.SetTrigger("ShowSingle");
    }

	public void OnAnimationFinished()
	{
		// The callback runs before the banner is deactivated.
		callback();
		callback = null;
        gameObject.SetActive(false);
    }
}
