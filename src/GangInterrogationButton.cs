/*
 * One question option in the interrogation list. A click runs the callback once, plays the Select
 * animation and tells every sibling button to hide. A hiding button ignores clicks, and Update
 * shrinks its layout height from the initial value to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

public class GangInterrogationButton : ListUIItem
{
	[SerializeField]
	TextMeshProUGUI Text;
	[SerializeField]
	Animator Animator;
	[SerializeField]
	Image Background;
	[SerializeField]
	Color EvenColor, OddColor;

	public int AnswerIndex { get; private set; }

	Action callback;
	LayoutElement element;
	float initialHeight;

	bool clicked = false;
	bool isHiding = false;
	float hideTimer = 0f;

	public void Initialize(string text, Action callback)
	{
		this.callback = callback;
		Text.text = text;

		element = GetComponent<LayoutElement>();
		initialHeight = element.preferredHeight;

        // Color alternates on the parent's child count at this moment: for example, a count of 3
        // gives OddColor and a count of 4 gives EvenColor.
        var index = transform.parent.childCount;
		Background.color = (index % 2 == 0) ? EvenColor : OddColor;

		Enter();
    }

	public void Exit() => Animator.SetTrigger("Exit");

	protected override void OnClick()
    {
        // clicked blocks repeated clicks on this button, and isHiding blocks clicks on options
        // already dismissed by another selection.
        if (clicked || isHiding) return;

		clicked = true;

		if (callback != null)
        {
			callback();
			callback = null;
        }

		Animator.SetTrigger("Select");
		foreach (var interrogationButton in transform.parent.GetComponentsInChildren<GangInterrogationButton>())
        {
			if (interrogationButton != this)
            {
				interrogationButton.Hide();
            }
        }
	}

	void Enter() => Animator.SetTrigger("Enter");
	void Hide()
    {
		Animator.SetTrigger("Hide");
		isHiding = true;
    }

	private void Update()
    {
        if (isHiding && hideTimer < 1f)
        {
			// Adding deltaTime × 2 takes hideTimer from 0 to 1 in 0.5 s. For example, at 60 fps
			// each frame adds about 0.033 and removes about 3.3% of initialHeight.
			hideTimer += Time.deltaTime * 2f;
            hideTimer = Mathf.Clamp01(hideTimer);
			element.preferredHeight = Mathf.Lerp(initialHeight, 0f, hideTimer);
        }
    }
}
