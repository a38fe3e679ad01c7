/*
 * Plays the friend list slide. Next or Previous stores a callback, sets DoingAnimation and fires
 * the animator trigger; SwitchItems later runs that callback, and OnAnimationFinished clears the
 * flag.
 */
using UnityEngine;

public class FriendList : MonoBehaviour
{
	[SerializeField] private Animator ListAnimator;

	public bool DoingAnimation { get; private set; }

	private System.Action switchCallback;

	public void Next(System.Action switchCallback)
	{
		this.switchCallback = switchCallback;

		DoingAnimation = true;
		ListAnimator.SetTrigger("Next");
	}

	public void Previous(System.Action switchCallback)
	{
		this.switchCallback = switchCallback;

		DoingAnimation = true;
		ListAnimator.SetTrigger("Previous");
	}

	public void SwitchItems()
	{
		switchCallback();
	}

	public void OnAnimationFinished()
	{
		DoingAnimation = false;
	}
}
