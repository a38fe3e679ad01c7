/*
 * Drives two hint animators, select and continue, through a shared IsVisible bool, so at most one
 * hint is visible at a time.
 */
using UnityEngine;

public class ListHint : MonoBehaviour
{
	/// <summary>
	/// Computed once so every call avoids hashing the parameter name again.
	/// </summary>
	private static int IsVisibleHash = Animator.StringToHash("IsVisible");

	[SerializeField]
	private Animator SelectAnimator;

	[SerializeField]
	private Animator ContinueAnimator;

	public void ShowSelectHint()
	{
		SelectAnimator.SetBool(IsVisibleHash, value: true);
		ContinueAnimator.SetBool(IsVisibleHash, value: false);
	}

	public void ShowContinueHint()
	{
		SelectAnimator.SetBool(IsVisibleHash, value: false);
		ContinueAnimator.SetBool(IsVisibleHash, value: true);
	}

	public void HideHints()
	{
		SelectAnimator.SetBool(IsVisibleHash, value: false);
		ContinueAnimator.SetBool(IsVisibleHash, value: false);
	}
}
