/*
 * Keeps the map's message cards and a queue of timed messages in static lists, so pending and
 * shown messages outlive any one MessageList instance until game over or day end clears them.
 * AddNewMessage shows a card at once unless a full-screen window is open, in which case the
 * message is queued. ScheduleNewMessage stores a message for a later in-game hour. While no
 * full-screen window is open, Update runs about once per second: it flushes the queue, releases at
 * most one due scheduled message and rescales the cards to fit. AddMessageInternal hands each card
 * a callback that removes its record from the shown list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageList : SimpleFocusGroup
{
	private class ScheduledMessage
	{
		public float Time;

		public string Title;

		public string Message;

		public Action ClickCallback;

		public Action TimeCallback;

		public Func<bool> ShouldBeRemovedCallback;

		public MessageItemTypes Type;

		/// <summary>
		/// A message without a removal check is never dropped.
		/// </summary>
		public bool ShouldBeRemoved
		{
			get
			{
				if (ShouldBeRemovedCallback == null)
				{
					return false;
				}
				return ShouldBeRemovedCallback();
			}
		}
	}

	private static int IsVisibleHash = Animator.StringToHash("IsVisible");

	[SerializeField]
	private Transform ListRoot;

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private MessageListItem AssaultItemTemplate;

	[SerializeField]
	private MessageListItem CrimeItemTemplate;

	[SerializeField]
	private MessageListItem InvestigationItemTemplate;

	[SerializeField]
	private MessageListItem InvestigationArrestItemTemplate;

	[SerializeField]
	private MessageListItem PlatinumSideQuestItemTemplate;

	[SerializeField]
	private MessageListItem SilverSideQuestItemTemplate;

	[SerializeField]
	private MessageListItem SideQuestItemTemplate;

	[SerializeField]
	private MessageListItem TacticsItemTemplate;

	[SerializeField]
	private MessageListItem GenericItemTemplate;

	[SerializeField]
	private UIGroupNavigation Navigation;

	private bool isVisible;

	/// <summary>
	/// Messages waiting for a full-screen window to close.
	/// </summary>
	private static List<ScheduledMessage> messagesToAdd = new List<ScheduledMessage>();

	/// <summary>
	/// Messages currently shown as cards; Start rebuilds cards from this list for a new instance.
	/// </summary>
	private static List<ScheduledMessage> messages = new List<ScheduledMessage>();

	/// <summary>
	/// Messages waiting for their in-game hour.
	/// </summary>
	private static List<ScheduledMessage> scheduledMessages = new List<ScheduledMessage>();

	private float timeSinceUpdate;

	private int previousChildCount;

	public static MessageList Instance
	{
		get;
		private set;
	}

	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
		set
		{
			if (value != isVisible)
			{
				isVisible = value;
				Animator.SetBool(IsVisibleHash, value);
			}
		}
	}

	public int NumUnreadMessages
	{
		get
		{
			// Counts shown, queued and scheduled messages together.
			return messages.Count + messagesToAdd.Count + scheduledMessages.Count;
		}
	}

	public int NumScheduledMessages
	{
		get
		{
			return scheduledMessages.Count;
		}
	}

	public event MessageDelegate OnNewMessag;

	static MessageList()
	{
		// Without this, the static lists would carry messages across days and games.
		GameManager.OnGameOver += CleanUp;
		GameManager.OnDayEnd += CleanUp;
	}

	public void AddNewMessage(string title, string message, MessageItemTypes type, Action clickCallback, Func<bool> shouldBeRemovedCallback = null)
	{
		ScheduledMessage scheduledMessage = new ScheduledMessage
		{
			Title = title,
			Message = message,
			ClickCallback = clickCallback,
			ShouldBeRemovedCallback = shouldBeRemovedCallback,
			Type = type
		};
		if (CanAdd)
		{
			AddMessageInternal(scheduledMessage);
		}
		else
		{
			messagesToAdd.Add(scheduledMessage);
		}
	}

	public static void ScheduleNewMessage(string title, string message, MessageItemTypes type, Action clickCallback, Action timeCallback, float time, Func<bool> shouldBeRemovedCallback = null)
	{
		// Example: with a 10-hour day, 12 becomes 10 and -1 becomes 0, so the message is due at
		// the first check.
		time = Mathf.Clamp(time, 0f, GameManager.State.DayLengthInHours);
		ScheduledMessage item = new ScheduledMessage
		{
			Title = title,
			Message = message,
			ClickCallback = clickCallback,
			ShouldBeRemovedCallback = shouldBeRemovedCallback,
			TimeCallback = timeCallback,
			Time = time,
			Type = type
		};
		scheduledMessages.Add(item);
	}

	public void ShowNotification()
	{
		for (int i = 0; i < ListRoot.childCount; i++)
		{
			MessageListItem messageItem = ListRoot.GetChild(i).GetComponent<MessageListItem>();
			if (messageItem != null)
			{
				messageItem.PlayNotify();
			}
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void Start()
	{
		// Replays records left by an earlier instance; AddMessageInternal skips adding them to the
		// list a second time.
		foreach (ScheduledMessage message in messages)
		{
			AddMessageInternal(message);
		}
	}

	private void Update()
	{
		// Navigation is marked dirty whenever cards were added or removed since the last frame.
		if (previousChildCount != ListRoot.childCount)
		{
			Navigation.SetDirty(1);
			previousChildCount = ListRoot.childCount;
		}
		if (CanAdd)
		{
			timeSinceUpdate += Time.deltaTime;
			if (!(timeSinceUpdate < 1f))
			{
				timeSinceUpdate = 0f;
				if (messagesToAdd.Count > 0)
				{
					// The queue is cleared only after the loop, since AddMessageInternal does not
					// touch messagesToAdd.
					foreach (ScheduledMessage item in messagesToAdd)
					{
						AddMessageInternal(item);
					}
					messagesToAdd.Clear();
				}
				AddScheduledMessages();
				UpdateCardSizes();
			}
		}
	}

	private void OnDestroy()
	{
		Instance = null;
	}

	private void AddMessageInternal(ScheduledMessage message)
	{
		// Guards against duplicate records when Start replays existing messages.
		if (!messages.Contains(message))
		{
			messages.Add(message);
		}
		MessageListItem messageTemplate = GetMessageTemplate(message.Type);
		MessageListItem messageListItem = UnityEngine.Object.Instantiate(messageTemplate);
		messageListItem.transform.SetParent(this.ListRoot, worldPositionStays: false);
		// The newest card goes to the top of the list.
		messageListItem.transform.SetAsFirstSibling();
		messageListItem.Initialize(message.Title, message.Message, message.ClickCallback, message.ShouldBeRemovedCallback, delegate
		{
			messages.Remove(message);
		});
		UpdateCardSizes();
		if (this.OnNewMessag != null)
		{
			this.OnNewMessag(messageListItem);
		}
	}

	private void AddScheduledMessages()
	{
		for (int i = 0; i < scheduledMessages.Count; i++)
		{
			ScheduledMessage scheduledMessage = scheduledMessages[i];
			// A message is due once the in-game hours reach its time, or as soon as the shift is
			// over.
			if (GameManager.State.HoursPassed >= scheduledMessage.Time || GameManager.State.ShiftFinished)
			{
				// Breaking after the first due message keeps the index loop valid after removing
				// from the list being walked, and releases one message per tick.
				scheduledMessages.Remove(scheduledMessage);
				// Messages whose removal check already passes are dropped without their time
				// callback.
				if (!scheduledMessage.ShouldBeRemoved)
				{
					if (scheduledMessage.TimeCallback != null)
					{
						scheduledMessage.TimeCallback();
					}
					AddMessageInternal(scheduledMessage);
				}
				break;
			}
		}
	}

	private void UpdateCardSizes()
	{
		float height = ListRoot.GetComponent<RectTransform>().rect.height;
		int childCount = ListRoot.childCount;
		// Each card is nominally 140 units tall. Example: height 700 with 6 cards gives a total of
		// 840, overflow 140/6 ≈ 23.3 per card and scale (700 − 23.3)/840 ≈ 0.81; with 4 cards the
		// total of 560 fits, and 700/560 clamps to 1.
		float totalHeight = 140f * (float)childCount;
		float overflowPerCard = (!(totalHeight - height > 0f)) ? 0f : ((totalHeight - height) / (float)childCount);
		float sizeScale = Mathf.Clamp((height - overflowPerCard) / totalHeight, 0f, 1f);
		for (int i = 0; i < childCount; i++)
		{
			// Every child of ListRoot needs a MapListItem component here.
			MapListItem listItem = ListRoot.GetChild(i).GetComponent<MapListItem>();
			listItem.SetListElementSize(sizeScale);
		}
	}

	private MessageListItem GetMessageTemplate(MessageItemTypes type)
	{
		switch (type)
		{
		case MessageItemTypes.Assault:
			return AssaultItemTemplate;
		case MessageItemTypes.Crime:
			return CrimeItemTemplate;
		case MessageItemTypes.Investigation:
			return InvestigationItemTemplate;
		case MessageItemTypes.InvestigationArrest:
			return InvestigationArrestItemTemplate;
		case MessageItemTypes.PlatinumSideQuest:
			return PlatinumSideQuestItemTemplate;
		case MessageItemTypes.SilverSideQuest:
			return SilverSideQuestItemTemplate;
		case MessageItemTypes.SideQuest:
			return SideQuestItemTemplate;
		case MessageItemTypes.Tactics:
			return TacticsItemTemplate;
		case MessageItemTypes.Generic:
			return GenericItemTemplate;
		// Unknown types fall back to the generic template.
		default:
			return GenericItemTemplate;
		}
	}

	private bool CanAdd
	{
		get
		{
			return !WindowManager.IsFullScreenWindowOpened;
		}
	}

	private static void CleanUp()
	{
		messages.Clear();
		messagesToAdd.Clear();
		scheduledMessages.Clear();
	}
}
