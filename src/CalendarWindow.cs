/*
 * Shows a two-month calendar for the starting year in which only days the player can load from are
 * clickable, and loads the chosen day. Open resets the selection and rebuilds both grids: each
 * month is padded with empty cells up to its first weekday, then every date becomes either a
 * disabled label or a button, and the last-saved day gets its own instance and is preselected.
 * Selecting a button records the matching finished-day save, or null for a new game, and refreshes
 * the payment arrows. LoadGame then loads that save, asking for confirmation unless it is the last
 * saved day.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CalendarWindow : BaseWindowSingleton<CalendarWindow>
{
    [SerializeField]
    private GameObject EmptyDayTemplate;
    [SerializeField]
    private TextMeshProUGUI DisabledDayTemplate;
    [SerializeField]
    private CalendarDayButton DayButtonTemplate;
    [SerializeField]
    private CalendarDayButton TodayDayButtonTemplate;

    [SerializeField]
    private UIGroupNavigation Navigation;

    [SerializeField]
    private Transform Month1;
    [SerializeField]
    private Transform Month2;

    [SerializeField, Space]
    private GameObject FrysPayment;
    [SerializeField]
    private GameObject[] FrysPaymentArrows;

    /// <summary>
    /// Empty and disabled cells are destroyed and re-created on every rebuild, while day buttons in
    /// days are pooled and only hidden.
    /// </summary>
    private List<GameObject> emptyDays = new List<GameObject>();
    private List<TextMeshProUGUI> disabledButtons = new List<TextMeshProUGUI>();

    /// <summary>
    /// Index of the last pooled button handed out by GetDayButton; -1 means none has been used
    /// since the last ClearDays.
    /// </summary>
    private int lastDayButtonUsed = -1;
    private List<CalendarDayButton> days = new List<CalendarDayButton>();

    private CalendarDayButton todayButton;

    /// <summary>
    /// Save that LoadGame will load; null stands for the starting date and means a fresh game.
    /// </summary>
    private GameState currentSelectedData;

    private CalendarDayButton selectedButton;

    /// <summary>
    /// Blocks repeated LoadGame calls until the player declines the confirmation or the window is
    /// reopened.
    /// </summary>
    private bool loadClicked = false;

    public override void Open()
    {
        base.Open();

        selectedButton = null;
        loadClicked = false;

        Initialize();
    }

    private void Initialize()
    {
        DayButtonTemplate.gameObject.SetActive(false);
        EmptyDayTemplate.SetActive(false);
        DisabledDayTemplate.gameObject.SetActive(false);
        TodayDayButtonTemplate.gameObject.SetActive(false);

        ClearDays();

        // The month numbers are fixed, so Month1 always shows month 11 and Month2 month 12 of the
        // starting year.
        InitializeMonth(11, Month1);
        InitializeMonth(12, Month2);

        // Marks navigation for refresh because the set of selectable buttons has just been
        // replaced.
        Navigation.SetDirty();
    }

    private void InitializeMonth(int month, Transform monthParent)
    {
        // Adding month - 1 months to January 1 gives the 1st of the month, e.g. month 11 gives
        // November 1.
        var date = new DateTime(GameParametersDatabase.Instance.StartingYear, 1, 1).AddMonths(month - 1);

        // DayOfWeek counts from Sunday as 0, so a month starting on a Wednesday gets three empty
        // leading cells.
        int firstSeed = (int)date.DayOfWeek;

        for (int i = 0; i < firstSeed; i++)
        {
            AddEmptyDay(monthParent);
        }

        int day = 0;
        while (date.Month == month)
        {
            SetupDayButton(date, monthParent);
            date = date.AddDays(1);
            day++;
        }
    }

    private void SetupDayButton(DateTime date, Transform monthParent)
    {
        CalendarDayButton dayButton;
        // Unavailable days get a plain text label and no button, so they cannot be selected.
        bool available = ShouldBeAvailable(date);

        if (!available)
        {
            AddDisabledButton(date.Day, monthParent);
            return;
        }
        else if (IsLastSaveDay(date))
        {
            // The last-saved day gets a fresh instance of its own template rather than a pooled
            // button, and ClearDays destroys it.
            dayButton = Instantiate(TodayDayButtonTemplate, monthParent, false);
            dayButton.gameObject.SetActive(true);
            todayButton = dayButton;

            // Preselects the last-saved day on open; this runs before Initialize below, so the
            // click handler is attached afterwards.
            SelectButton(todayButton, date);
        }
        else
        {
            dayButton = GetDayButton(monthParent);
        }

        // The lambda captures this call's local button and date, so each button reselects its own
        // day.
        dayButton.Initialize(date.Day, () => SelectButton(dayButton, date));
    }

    private void SelectButton(CalendarDayButton button, DateTime date)
    {
        // Only the previous button loses its chosen state; reselecting the same button leaves it
        // chosen.
        if (selectedButton != null && selectedButton != button)
        {
            selectedButton.IsChosen = false;
        }

        button.IsChosen = true;
        selectedButton = button;
        button.IsSelected = true;

        // The starting date, or a date without a finished day, gives null here, which later makes
        // LoadTheGame start a new game.
        currentSelectedData = GetSaveData(date.Month, date.Day);

        if (currentSelectedData != null)
        {
            // With a save, the arrows are derived from the save's own date; otherwise from the
            // clicked date.
            ShowFryPayment(currentSelectedData.DateToLoad);
        }
        else
        {
            ShowFryPayment(date);
        }
    }

    private void ShowFryPayment(DateTime date)
    {
        GameState saveData = GetSaveData(date.Month, date.Day);

        int day = 1;
        if (saveData != null)
        {
            day = saveData.Day + 1;
        }

        for (int i = 0; i < FrysPaymentArrows.Length; i++)
        {
            FrysPaymentArrows[i].SetActive(false);
        }

        // From day 37 on, all arrows stay hidden and FrysPayment keeps whatever state it already
        // had.
        if (day >= 37)
        {
            return;
        }

        var firstDayWithPayment = GameParametersDatabase.Instance.FirstFryPaymentDay;
        // The panel appears once the day after the last save reaches two days before the first
        // payment day; with a first payment day of 10, LastDay.Day must be 7 or more.
        bool canSeePayment = GameManager.GameSave.LastDay.Day + 1 >= firstDayWithPayment - 2;

        FrysPayment.SetActive(canSeePayment);
        if (!canSeePayment)
        {
            return;
        }

        // One arrow step per started week past the first payment day: with first day 10 and day
        // 18, (18 - 10) / 7 rounds up to arrow 2, and any day up to 10 gives arrow 0.
        int level = Mathf.CeilToInt(Mathf.Clamp(day - firstDayWithPayment, 0, float.MaxValue) / 7f);
        FrysPaymentArrows[level].SetActive(true);
    }

    public void LoadGame()
    {
        if (loadClicked)
            return;

        loadClicked = true;

        // Reference comparison: only the exact LastDay object skips the confirmation.
        if (currentSelectedData != GameManager.GameSave.LastDay)
        {
            ConfirmationWindow.Instance.Show(TextDatabase.Localize("LoadGame"), TextDatabase.Localize("LoadGameConfirmation"), (accepted) =>
            {
                if (accepted)
                {
                    // Reads currentSelectedData when the player answers, not when the dialog
                    // opened.
                    LoadTheGame(currentSelectedData);
                }
                else
                {
                    // Declining re-enables loading; accepting leaves it blocked.
                    loadClicked = false;
                }
            });
        }
        else
        {
            LoadTheGame(currentSelectedData);
        }
    }

    private void LoadTheGame(GameState saveData)
    {
        if (saveData == null)
        {
            GameLevelManager.LoadNewGame();
        }
        else
        {
            GameLevelManager.LoadDay(saveData.Day);
        }
    }

    private void ClearDays()
    {
        foreach (var item in emptyDays)
        {
            Destroy(item);
        }
        emptyDays.Clear();

        foreach (var item in disabledButtons)
        {
            Destroy(item.gameObject);
        }
        disabledButtons.Clear();

        // Day buttons are only hidden and the pool index is reset, so the next build reuses them
        // in order.
        foreach (var item in days)
        {
            item.gameObject.SetActive(false);
        }
        lastDayButtonUsed = -1;

        if (todayButton != null)
        {
            Destroy(todayButton.gameObject);
        }
        todayButton = null;
    }

    private void AddEmptyDay(Transform monthParent)
    {
        var day = Instantiate(EmptyDayTemplate, monthParent, false);
        day.SetActive(true);

        emptyDays.Add(day);
    }

    private void AddDisabledButton(int day, Transform monthParent)
    {
        var button = Instantiate(DisabledDayTemplate, monthParent, false);
        button.text = day.ToString();
        button.gameObject.SetActive(true);

        disabledButtons.Add(button);
    }

    private bool ShouldBeAvailable(DateTime date)
    {
        // The starting date is always clickable, even with no save, so a new game can be chosen.
        if (GameParametersDatabase.Instance.StartingDate.Month == date.Month
            && GameParametersDatabase.Instance.StartingDate.Day == date.Day)
        {
            return true;
        }

        if (IsLastSaveDay(date))
        {
            return true;
        }

        return GetSaveData(date.Month, date.Day) != null;
    }

    private bool IsLastSaveDay(DateTime date)
    {
        return GameManager.GameSave.LastDay.DateToLoad.Month == date.Month
            && GameManager.GameSave.LastDay.DateToLoad.Day == date.Day;
    }

    private GameState GetSaveData(int month, int dayInMonth)
    {
        // The starting date never maps to a save, even if a finished day has that date.
        if (GameParametersDatabase.Instance.StartingDate.Month == month
            && GameParametersDatabase.Instance.StartingDate.Day == dayInMonth)
        {
            return null;
        }

        // Linear scan; if several finished days share a month and day, the first one in the list
        // wins.
        foreach (var item in GameManager.GameSave.FinishedDays)
        {
            if (item.DateToLoad.Day == dayInMonth && item.DateToLoad.Month == month)
            {
                return item;
            }
        }

        return null;
    }

    private CalendarDayButton GetDayButton(Transform monthParent)
    {
        CalendarDayButton button = null;

        // Reuses the next hidden pooled button if one remains, otherwise grows the pool.
        if (lastDayButtonUsed < days.Count - 1)
        {
            lastDayButtonUsed++;
            button = days[lastDayButtonUsed];
            // Reparenting can move a button between months; SetAsLastSibling puts it after the
            // cells already added, keeping calendar order.
            button.transform.SetParent(monthParent, false);
            button.transform.SetAsLastSibling();
        }
        else
        {
            lastDayButtonUsed++;
            button = Instantiate(DayButtonTemplate, monthParent, false);
            days.Add(button);
        }

        button.gameObject.SetActive(true);
        return button;
    }
}
