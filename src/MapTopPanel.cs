/*
 * Drives the top bar of the map screen (day or date, clock, money, warning banner and button rows)
 * through one Animator's bools and triggers. Once the game is initialised, Update polls game state
 * each frame. It writes to the Animator only when a value changes, because each property setter
 * first compares against its backing field. On day 0, Start hides the money, clock and day label
 * and redirects the day text into the day-zero date label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapTopPanel : MonoBehaviour
{
	private static readonly int warningMessageScrollOutHash = Animator.StringToHash("ScrollOut");

	private static readonly int ButtonsVisibleHash = Animator.StringToHash("ButtonVisible");

	private static readonly int ServicesButtonsVisibleHash = Animator.StringToHash("ServicesButtonsVisible");

	private static readonly int IsVisibleHash = Animator.StringToHash("IsVisible");

	[SerializeField]
	private Animator Animator;

	[SerializeField]
	private TextMeshProUGUI Day;

	[SerializeField]
	private TextMeshProUGUI DayZeroDate;

	[SerializeField]
	private TextMeshProUGUI Time;

	[SerializeField]
	private MoneyInTopPanel Money;

	[SerializeField]
	private Animator WarningMessage;

	[SerializeField]
	private Color SlowmoColor = Color.gray;

	[SerializeField]
	private Color PausedColor = Color.red;

	[SerializeField]
	private TopButtonsBase[] TopButtons;

	private bool warningMessageVisible;

	private bool buttonsVisible;

	private bool servicesButtonsVisible;

	private bool showingEndOfDayButton;

	private int previousSeconds = -1;

	private SystemLanguage? language;

	public bool WarningMessageVisible
	{
		get
		{
			return warningMessageVisible;
		}
		set
		{
			if (warningMessageVisible != value)
			{
				warningMessageVisible = value;
				// The banner object is activated both when showing and when hiding, so the
				// ScrollOut animation can still play on hide.
				WarningMessage.gameObject.SetActive(value: true);
				if (!warningMessageVisible)
				{
					WarningMessage.SetBool(warningMessageScrollOutHash, value: true);
				}
			}
		}
	}

	public bool IsVisible
	{
		get;
		private set;
	}

	public bool EndTheDayVisible
	{
		get;
		private set;
	}

	public bool ButtonsVisible
	{
		get
		{
			return buttonsVisible;
		}
		set
		{
			if (value != buttonsVisible)
			{
				buttonsVisible = value;
				if (value)
				{
					// Buttons are told they are being shown before the animator starts revealing
					// them.
					OnButtonsShow();
				}
				Animator.SetBool(ButtonsVisibleHash, value);
			}
		}
	}

	public bool ServicesButtonsVisible
	{
		get
		{
			return servicesButtonsVisible;
		}
		set
		{
			if (value != servicesButtonsVisible)
			{
				servicesButtonsVisible = value;
				Animator.SetBool(ServicesButtonsVisibleHash, value);
			}
		}
	}

	public void Show()
	{
		if (!IsVisible)
		{
			IsVisible = true;
			Animator.SetBool(IsVisibleHash, value: true);
		}
	}

	public void Hide()
	{
		if (IsVisible)
		{
			IsVisible = false;
			Animator.SetBool(IsVisibleHash, value: false);
		}
	}

	public void ShowEndTheDay()
	{
		if (!EndTheDayVisible)
		{
			EndTheDayVisible = true;
			// Latched: this class never sets EndTheDayVisible back, so later calls do nothing.
			Animator.SetBool("EndTheDayVisible", value: true);
		}
	}

	public void ShowEndOfDayButton()
	{
		if (!showingEndOfDayButton)
		{
			showingEndOfDayButton = true;
			Animator.SetTrigger("EndTheDayButton");
		}
	}

	public void ShowMenu()
	{
		BaseWindowSingleton<PauseMenu>.Instance.Open();
	}

	private void Start()
	{
		if (GameManager.State.Day == 0)
		{
			Money.gameObject.SetActive(value: false);
			Time.gameObject.SetActive(value: false);
			Day.gameObject.SetActive(value: false);
			if (DayZeroDate != null)
			{
				// Reassigning Day makes UpdateDay write the date into the day-zero label instead.
				Day = DayZeroDate;
				DayZeroDate.gameObject.SetActive(value: true);
			}
		}
		UpdateDay();
	}

	private void Update()
	{
		if (GameManager.GameInitialized)
		{
			UpdateDay();
			UpdateTime();
			UpdateButtons();
			UpdateWarningMessage();
		}
	}

	private void UpdateButtons()
	{
		if (GameManager.State.Day != 0)
		{
			ServicesButtonsVisible = (DispatchWindow.CurrentDispatch != null);
			// Buttons show only during a started, unfinished shift with no window open.
			ButtonsVisible = (GameManager.State.DayStarted && !GameManager.State.ShiftFinished && !WindowManager.AnyWindowOpen);
		}
	}

	private void OnButtonsShow()
	{
		TopButtonsBase[] topButtons = TopButtons;
		foreach (TopButtonsBase topButtonsBase in topButtons)
		{
			topButtonsBase.OnButtonShow();
		}
	}

	private void UpdateDay()
	{
		// The date text is rebuilt only on the first call and whenever the language setting
		// changes, since language starts null.
		if (GameSettings.Current != null && (!language.HasValue || !(language.Value == GameSettings.Current.Language)))
		{
			language = GameSettings.Current.Language;
			Day.text = GameUtilities.DateToStringShort(GameManager.State.Date);
		}
	}

	private void UpdateTime()
	{
		// A paused game or finished shift takes priority over slow motion; normal speed shows
		// white.
		if (GameManager.IsPaused || GameManager.State.ShiftFinished)
		{
			Time.color = PausedColor;
		}
		else if (GameManager.TimeScale < 1f)
		{
			Time.color = SlowmoColor;
		}
		else
		{
			Time.color = Color.white;
		}
		int second = GameManager.State.TimeOfDay.Second;
		// Text is rewritten only when the seconds field of the clock changes; the shown format is
		// hours and minutes.
		if (second != previousSeconds)
		{
			Time.text = GameManager.State.TimeOfDay.ToString("HH:mm");
		}
		previousSeconds = second;
	}

	private void UpdateWarningMessage()
	{
		// A banner that is active while WarningMessageVisible is false gets ScrollOut set once;
		// the GetBool check stops it being set again every frame.
		if ((bool)WarningMessage && WarningMessage.gameObject.activeInHierarchy && !WarningMessageVisible && !WarningMessage.GetBool(warningMessageScrollOutHash))
		{
			WarningMessage.SetBool(warningMessageScrollOutHash, value: true);
		}
	}
}
