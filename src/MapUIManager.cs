/*
 * Drives the map screen's top panel and its three lists (calls, messages, cards): which are
 * visible and which one takes gamepad focus. Start runs once to show the panel after windows
 * close, then sets the flag that lets Update run. Each frame, Update either hides everything for
 * cinematic mode or runs the end-of-day check followed by list visibility and input routing. The
 * activated flags make each Activate/Deactivate pair touch its UI only when the state actually
 * changes.
 */
using System.Collections;
using UnityEngine;

public class MapUIManager : MonoBehaviour
{
	[SerializeField]
	private MapTopPanel TopPanel;

	[SerializeField]
	private CallList CallList;

	[SerializeField]
	private UIGroupNavigation Calls;

	[SerializeField]
	private MapListTitle CallsTitle;

	[SerializeField]
	private MessageList MessageList;

	[SerializeField]
	private UIGroupNavigation Messages;

	[SerializeField]
	private MapListTitle MessagesTitle;

	[SerializeField]
	private UIGroupNavigation Cards;

	private bool initialized;

	/// <summary>
	/// Window-open state from the previous UpdateEndOfTheDay call, so end of day needs windows
	/// closed on two consecutive frames.
	/// </summary>
	private bool anyWindowWasOpen;

	/// <summary>
	/// Set on a frame when the lists were forced hidden; the next frame clears it without showing
	/// anything, so lists reappear one frame later.
	/// </summary>
	private bool lastFrameListWereHidden;

	private bool cardsActivated;

	private bool messagesActivated;

	private bool callsActivated = false;

	private IEnumerator Start()
	{
		// The coroutine waits one frame, then for all windows to close, then one second, before
		// showing the panel. Update stays idle until the day has started.
		yield return null;
		yield return new WaitWhile(() => WindowManager.AnyWindowOpen);
		yield return new WaitForSeconds(1f);
		TopPanel.Show();
		UpdateListVisibilities();
		yield return new WaitUntil(() => GameManager.DayStarted);
		initialized = true;
	}

	private void Update()
	{
		if (!initialized || !GameManager.GameInitialized)
		{
			return;
		}
		if (TutorialMessageWindow.ShowingMapPinTutorial)
		{
			return;
		}
		// In cinematic mode the card list stays visible and active only while a dispatch is
		// current; otherwise all three lists are hidden.
		if (MapCameraController.CinematicMode)
		{
			TopPanel.Hide();
			if (DispatchWindow.CurrentDispatch != null)
			{
				CallList.IsVisible = false;
				MessageList.IsVisible = false;
				MapCardList.Instance.IsVisible = true;
				MapCardList.Instance.IsActive = true;
			}
			else if (RouteHead.LastPosition.HasValue)
			{
				CallList.IsVisible = false;
				MessageList.IsVisible = false;
				MapCardList.Instance.IsVisible = false;
				MapCardList.Instance.IsActive = false;
			}
			else
			{
				CallList.IsVisible = false;
				MessageList.IsVisible = false;
				MapCardList.Instance.IsVisible = false;
				MapCardList.Instance.IsActive = false;
			}
		}
		else
		{
			UpdateEndOfTheDay();
			// While the end-of-day panel is showing, normal visibility and input routing are
			// skipped, so UpdateEndOfTheDay alone controls the message list.
			if (!TopPanel.EndTheDayVisible)
			{
				UpdateListVisibilities();
				UpdateInput();
			}
		}
	}

	private void UpdateEndOfTheDay()
	{
		// Days 0 and 39 never get the end-of-day flow.
		if (GameManager.State.Day != 0 && GameManager.State.Day != 39)
		{
			if (!TopPanel.EndTheDayVisible)
			{
				bool showEndTheDay = GameManager.State.ShiftFinished && !DayManager.Instance.HasPendingCalls && !WindowManager.AnyWindowOpen && !anyWindowWasOpen && global::MessageList.Instance.NumScheduledMessages == 0;
				if (GameManager.State.Day == 1)
				{
					// Day 1 ignores ShiftFinished. It ends once no calls are pending, no window is
					// open on this frame or the last, and no messages are scheduled.
					showEndTheDay = !DayManager.Instance.HasPendingCalls && !WindowManager.AnyWindowOpen && !anyWindowWasOpen && global::MessageList.Instance.NumScheduledMessages == 0;
				}
				if (showEndTheDay)
				{
					MapCardList.Instance.IsVisible = false;
					CallList.IsVisible = false;
					TopPanel.ShowEndTheDay();
					DeactivateCalls();
					DeactivateCards();
				}
			}
			if (TopPanel.EndTheDayVisible)
			{
				// The unqualified MessageList is this component's field; global:: reaches the
				// type's static Instance, which the field's name would otherwise hide.
				TopPanel.WarningMessageVisible = MessageList.NumUnreadMessages > 0;
				// Unread messages keep the list up, and holding the Messages button focuses it.
				// Once none remain and no window is open, the end-of-day button replaces it.
				if (global::MessageList.Instance.NumUnreadMessages == 0 && !WindowManager.AnyWindowOpen)
				{
					DeactivateMessages();
					MessageList.IsVisible = false;
					TopPanel.ShowEndOfDayButton();
				}
				else if (!WindowManager.AnyWindowOpen)
				{
					MessageList.IsVisible = true;
					if (InputManager.GetButton(InputActions.Messages))
					{
						ActivateMessages();
					}
				}
				else
				{
					MessageList.IsVisible = false;
					DeactivateMessages();
				}
			}
			anyWindowWasOpen = WindowManager.AnyWindowOpen;
		}
	}

	private void UpdateInput()
	{
		// Focus goes to a list only with a gamepad and with no blocking window, debug overlay or
		// story scene. Otherwise all three lists lose focus.
		if (WindowManager.AnyWindowOpenWithNoDispatchOnTop || !InputManager.UsingGamepad || DebugOverlay.IsVisible || BaseStoryScene.AnyStoryVisible)
		{
			DeactivateCalls();
			DeactivateMessages();
			DeactivateCards();
		}
		else if (DispatchWindow.CurrentDispatch != null)
		{
			DeactivateMessages();
			if (InputManager.GetButton(InputActions.Calls))
			{
				DeactivateCards();
				ActivateCalls();
			}
			else
			{
				ActivateCards();
				DeactivateCalls();
			}
		}
		else if (InputManager.GetButton(InputActions.Calls))
		{
			ActivateCalls();
			DeactivateMessages();
			DeactivateCards();
		}
		else if (InputManager.GetButton(InputActions.Messages))
		{
			DeactivateCalls();
			ActivateMessages();
			DeactivateCards();
		}
		else
		{
			DeactivateCalls();
			DeactivateMessages();
			ActivateCards();
		}
	}

	private void UpdateListVisibilities()
	{
		if (WindowManager.AnyWindowExceptForDispatchOpen || WindowManager.IsFullScreenWindowOpened || BaseStoryScene.AnyStoryVisible)
		{
			MessageList.IsVisible = false;
			CallList.IsVisible = false;
			MapCardList.Instance.IsVisible = false;
			lastFrameListWereHidden = true;
		}
		else if (lastFrameListWereHidden)
		{
			lastFrameListWereHidden = false;
		}
		else if (DispatchWindow.CurrentDispatch != null)
		{
			MessageList.IsVisible = false;
			CallList.IsVisible = true;
			MapCardList.Instance.IsVisible = true;
		}
		else if (!WindowManager.AnyWindowExceptForDispatchOpen)
		{
			MessageList.IsVisible = GameManager.State.Day != 0;
			CallList.IsVisible = true;
			MapCardList.Instance.IsVisible = GameManager.State.Day != 0;
		}
	}

	private void ActivateCalls()
	{
		if (!callsActivated)
		{
			callsActivated = true;
			CallsTitle.IsActivated = true;
			CallList.IsActive = true;
		}
	}

	private void DeactivateCalls()
	{
		if (callsActivated)
		{
			callsActivated = false;
			CallsTitle.IsActivated = false;
			CallList.IsActive = false;
		}
	}

	private void ActivateMessages()
	{
		// Messages cannot be focused on day 0.
		if (!messagesActivated && GameManager.State.Day != 0)
		{
			messagesActivated = true;
			MessagesTitle.IsActivated = true;
			MessageList.IsActive = true;
		}
	}

	private void DeactivateMessages()
	{
		if (messagesActivated)
		{
			messagesActivated = false;
			MessagesTitle.IsActivated = false;
			MessageList.IsActive = false;
		}
	}

	private void ActivateCards()
	{
		// On day 0, cards can be focused only while a dispatch is current.
		if (!cardsActivated && (GameManager.State.Day != 0 || DispatchWindow.CurrentDispatch != null))
		{
			cardsActivated = true;
			MapCardList.Instance.IsActive = true;
		}
	}

	private void DeactivateCards()
	{
		if (cardsActivated)
		{
			cardsActivated = false;
			MapCardList.Instance.IsActive = false;
		}
	}
}
