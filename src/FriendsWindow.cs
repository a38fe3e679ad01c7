/*
 * Carousel of friend cards. Three FriendItem views act as current, previous and next, and index
 * points to the friend on show. Next and Previous wait for the list animation, then rotate the
 * three views in its switch callback and load only the neighbour that has just come into reach.
 * Buying on any card calls BuyClose, which blocks further input and schedules Close with a delay
 * of 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsWindow : BaseWindowSingleton<FriendsWindow>
{
	[SerializeField] private FriendItem CurrentItem = null;
	[SerializeField] private FriendItem PreviousItem = null;
	[SerializeField] private FriendItem NextItem = null;

	[SerializeField] private FriendList ListAnimator = null;

	[SerializeField] private GameObject NextButton = null;
	[SerializeField] private GameObject PreviousButton = null;

	[SerializeField] private PageCounter PageCounter = null;

	private int index;

	private FriendItem current;
	private FriendItem previous;
	private FriendItem next;

	private bool wasGamePad;
	private bool closing;
	#region Show Hide

	public void Show(string selectFriendId = null)
	{
		closing = false;

		// Show resets the three roles to the serialized items, since earlier navigation may have
		// rotated them.
		current = CurrentItem;
		previous = PreviousItem;
		next = NextItem;

		if (!string.IsNullOrEmpty(selectFriendId))
			index = GetCopIndexById(selectFriendId);
		else
			index = 0;

		current.Initialize(GameManager.State.Friends[index], BuyClose);

		if (index - 1 >= 0)
			previous.Initialize(GameManager.State.Friends[index - 1], BuyClose);
		else
			previous.gameObject.SetActive(false);

		if (index + 1 < GameManager.State.Friends.ServiceCount)
			next.Initialize(GameManager.State.Friends[index + 1], BuyClose);
		else
			next.gameObject.SetActive(false);

		UpdateButtons();
		base.Open();
	}

	/// <summary>
	/// An unknown id falls back to index 0, the first friend.
	/// </summary>
	private int GetCopIndexById(string id)
	{
		for (int i = 0; i < GameManager.State.Friends.ServiceCount; i++)
			if (GameManager.State.Friends[i].Id == id)
				return i;

		return 0;
	}

	#endregion

	#region Control

	public void Next()
	{
		if (index >= GameManager.State.Friends.ServiceCount - 1 || ListAnimator.DoingAnimation || closing)
			return;

		current.HideControls();

		ListAnimator.Next(() =>
		{
			// After Next, the old current becomes previous, and the old previous, now two steps
			// away, is reused as the new next and refilled below.
			FriendItem temp = current;

			current = next;
			next = previous;
			previous = temp;

			index++;

			if (index + 1 < GameManager.State.Friends.ServiceCount)
				next.Initialize(GameManager.State.Friends[index + 1], BuyClose);
			else
				next.gameObject.SetActive(false);

			UpdateButtons();
		});
	}

	public void Previous()
	{
		if (index == 0 || ListAnimator.DoingAnimation || closing)
			return;

		current.HideControls();

		ListAnimator.Previous(() =>
		{
			FriendItem temp = current;

			current = previous;
			previous = next;
			next = temp;

			index--;

			if (index - 1 >= 0)
				previous.Initialize(GameManager.State.Friends[index - 1], BuyClose);
			else
				previous.gameObject.SetActive(false);

			UpdateButtons();
		});
	}
	#endregion

	protected override void Update()
	{
		if (closing)
			return;

		if (HasFocus && InputManager.GetButtonDown(InputActions.Submit))
			current.ShowControls();

		if (wasGamePad != InputManager.UsingGamepad)
			UpdateButtons();

		wasGamePad = InputManager.UsingGamepad;
	}

	private void BuyClose()
	{
		if (closing)
			return;

		closing = true;
		// closing stays true until Show is called again, so Update, Next and Previous do nothing
		// in the meantime.
		CoroutineScheduler.Invoke(() => Close(), 1);
	}

	#region non-release

	[ContextMenu("Show Test")]
	public void ShowTest()
	{
		Show();
	}
	#endregion

	private void UpdateButtons()
	{
		// The arrow buttons are hidden while a gamepad is used, and Update calls this again
		// whenever the input device changes.
		NextButton.SetActive(!InputManager.UsingGamepad && index < GameManager.State.Friends.ServiceCount - 1);
		PreviousButton.SetActive(!InputManager.UsingGamepad && index > 0);

		this.PageCounter.SetIndex(index, GameManager.State.Friends.ServiceCount);
	}
}
