/*
 * Manages one informant picked from the cops. StartTheDay finds the current snitch among
 * employees, then schedules a blackjack offer and handles payday. With no snitch and no failure,
 * the offer goes to a random available cop of the current shift who was never a snitch; with a
 * snitch, it recurs weekly. Refusing a game or the salary fails the snitch for good, makes them
 * disloyal and lowers every employee's happiness. CurrentSnitch is excluded from XML serialization
 * and is found again each day.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class Snitch
{
	public Snitch()
    {
	}

    [XmlIgnore]
	public Employee CurrentSnitch { get; private set; }

	public bool HaveSnitch
    {
		// Re-checks status because a snitch found earlier may since have died, been fired or been
		// unflagged.
		get { return CurrentSnitch != null && !CurrentSnitch.IsDead && !CurrentSnitch.IsFired && CurrentSnitch.IsSnitch; }
    }

    public bool CanHireNewSnitch
    {
		// Once IsFail is set, no new snitch can be hired; nothing in this class clears it.
		get { return !HaveSnitch && !IsFail; }
    }

    public bool IsPayDay
    {
        // Compares weekdays modulo 7: a snitch hired on day 9 matches days 16, 23 and so on.
        // DoPayDay checks HaveSnitch before reading this, since it dereferences CurrentSnitch.
        get { return GameManager.State.Day % 7 == CurrentSnitch.SnitchHireDay % 7; }
    }

    public bool IsRegularBlackJackDay
    {
        // One weekday before the hire weekday: a snitch hired on day 9 matches days 15, 22 and so
        // on.
        get { return GameManager.State.Day % 7 == (CurrentSnitch.SnitchHireDay - 1) % 7; }
    }

	public float KillChance { get; set; }
	public string AsksLootId { get; set;}
	public List<string> HiredSnitches { get; set; }
	public bool IsFail{ get; set;}

	public bool IsWaitingForPayment { get; set; }

	public bool IsWinInBlackJack{ get; set;}

	public void StartTheDay()
	{
        // Nothing is scheduled on the final day, when Day equals NumDays.
        if (GameManager.State.Day == GameParametersDatabase.Instance.NumDays)
            return;

        // Creates the list when the state has none yet, since HireAsSnitch and GetAppropriateCop
        // use it.
        if (HiredSnitches == null)
            HiredSnitches = new List<string>();

        // Re-scans employees, because CurrentSnitch is not serialized.
        CurrentSnitch = GetCurrentSnitch();

        DoBlackJack();
        DoPayDay();
	}

	public void HireAsSnitch(Employee employee)
	{
		// Records the id so this cop is never offered a game as a random candidate again, and
		// resets KillChance for the new snitch.
		CurrentSnitch = employee;
		employee.IsSnitch = true;
		employee.SnitchHireDay = GameManager.State.Day;
		HiredSnitches.Add(employee.Id);
		KillChance = 0;
	}

	private Employee GetCurrentSnitch()
	{
        // Returns the first live, unfired employee flagged IsSnitch, or null.
        for (int i = 0; i < GameManager.State.Employees.Count; i++)
        {
            var employee = GameManager.State.Employees.Employees[i];
            if (employee.IsSnitch && !employee.IsDead && !employee.IsFired)
                return employee;
        }

        return null;
	}

	private Employee GetAppropriateCop()
	{
        var employees = new List<Employee>();
        for (var i = 0; i < GameManager.State.Employees.CurrentShift.Count; i++)
        {
            var employee = GameManager.State.Employees.CurrentShift[i];
            if (employee.IsAvailable && !employee.IsReservedForAssult)
                employees.Add(employee);
        }

        // Drops anyone who has been a snitch before, then picks one of the rest at random.
        return employees.FindAll(c => !HiredSnitches.Contains(c.Id)).GetRandomItem();
    }

	Employee GetSnitchForBlackJack()
    {
        // Unlike HaveSnitch, this also rejects an injured snitch or one reserved for an assault,
        // and returns null so the scheduled offer is skipped.
        return CurrentSnitch != null && !CurrentSnitch.IsDead && !CurrentSnitch.Injured && !CurrentSnitch.IsFired && !CurrentSnitch.IsReservedForAssult ? CurrentSnitch : null;
    }

    void ScheduleBlakJackGame(bool isRandomCop)
    {
        // Offers stop once the number of denied offers reaches BlackJackOffersCount.
        if (GameManager.State.BlackJackOfferDenied < GameManager.State.BlackJackOffersCount)
        {
			// Runs in the last hour of the day, and picks the cop at that moment, so availability
			// reflects that hour.
			DayManager.ScheduleAction(GameManager.State.DayLengthInHours - 1, () =>
			{
				var cop = isRandomCop ? GetAppropriateCop() : GetSnitchForBlackJack();
				if (cop == null)
					return;

				MessageList.Instance.AddNewMessage(TextDatabase.Localize("BlackJack"), cop.FullName, MessageItemTypes.Generic, () =>
					{
						string said;
						// The current snitch gets the regular-game text, and a random cop gets the
						// first-offer text.
						if (cop.IsSnitch)
							said = TextDatabase.Localize("OfferToPlayBlackJackRegular");
						else
							said = TextDatabase.Localize("OfferToPlayBlackJack");
						BaseWindowSingleton<EmployeeConfirmationWindow>.Instance.Show(cop, said, 0, true, accept =>
							{
								// Accepting only records the cop's id; refusing counts a denial
								// and, if a snitch exists, fails them.
								if (accept)
                                    GameManager.State.BlackJackCopId = cop.Id;
								else
								{
									GameManager.State.BlackJackOfferDenied++;
									if (HaveSnitch)
										FailSnitch(true);
								}
							});
					});
			});
		}
    }

    public void DoBlackJack()
    {
        int day = GameParametersDatabase.Instance.SnitchOfferToPlayBlackjackDay;

        // New-snitch offers stop once three cops have been hired; after that, only the weekly game
        // with an existing snitch remains.
        if (CanHireNewSnitch && GameManager.State.Day >= day && HiredSnitches.Count < 3)
            ScheduleBlakJackGame(true);
        else if (HaveSnitch && CurrentSnitch.IsWorkingToday && IsRegularBlackJackDay)
            ScheduleBlakJackGame(false);
    }

    /// <summary>
    /// Each call raises KillChance by the daily increase and rolls 0..99 against it; for example,
    /// with an increase of 5 the third call kills on a roll below 15.
    /// </summary>
    void DoKill()
    {
        if (CanHireNewSnitch)
            return;

        if (CurrentSnitch.IsReservedForAssult)
            return;

        KillChance += GameParametersDatabase.Instance.SnitchKillChanceIncreaseEachDay;
        if (UnityEngine.Random.Range(0, 100) < KillChance)
        {
            // Keeps a reference for the deferred message callback.
            var snitch = CurrentSnitch;

            CurrentSnitch.Kill();

            var message = string.Format(TextDatabase.Localize("SnitchKilledMessage"), CurrentSnitch.FullName);
            MessageList.Instance.AddNewMessage(TextDatabase.Localize("SnitchKilledMessageShort"), snitch.FullName, MessageItemTypes.Generic, () =>
					BaseWindowSingleton<EmployeeDiedOrInjuredWindow>.Instance.Show(TextDatabase.Localize("SnitchMessageTitle"), message, AssetCategory.Messages, "Snitch/SnitchKilled", snitch));
        }
    }

    void DoPayDay()
    {
		// The flag carries over: if the snitch is off on pay day, the payment is asked for on the
		// next day they work.
		if (HaveSnitch && IsPayDay)
            IsWaitingForPayment = true;

		if (CanHireNewSnitch || !IsWaitingForPayment || !CurrentSnitch.IsWorkingToday)
            return;

        IsWaitingForPayment = false;

        // Loot ownership is checked when the message is queued, not when it is opened.
        var playerHasLoot = GameManager.State.Loot.Contains(AsksLootId);
		MessageList.Instance.AddNewMessage(TextDatabase.Localize("SnitchSalaryTitle"), CurrentSnitch.FullName, MessageItemTypes.Generic, () =>
		{
			var money = GameParametersDatabase.Instance.SnitchSalary;
			string said;
			// A blackjack win asks only the salary; owning the loot asks the salary plus the loot;
			// lacking it doubles the money, so a salary of 100 becomes 200.
			if (IsWinInBlackJack)
                said = string.Format(TextDatabase.Localize("SnitchSalaryDiscountMessage"), "<b>" + GameUtilities.FormatMoney(money) + "</b>");
            else if (playerHasLoot)
				said = string.Format(TextDatabase.Localize("SnitchSalaryMessage"), "<b>" + GameUtilities.FormatMoney(money) + "</b>", "<b>" + LootDatabase.GetName(AsksLootId) + "</b>");
			else
			{
                money = GameParametersDatabase.Instance.SnitchSalary * 2;
				said = string.Format(TextDatabase.Localize("SnitchSalaryNoLootMessage"), "<b>" + LootDatabase.GetName(AsksLootId) + "</b>", "<b>" + GameUtilities.FormatMoney(money) + "</b>");
			}

			BaseWindowSingleton<EmployeeConfirmationWindow>.Instance.Show(CurrentSnitch, said, money, true, accept =>
			{
				if (accept)
				{
					GameManager.State.Jack.SpendMoney(money);

					// Loot is taken only if it was owned at queue time and no blackjack win
					// applied.
					if (playerHasLoot && !IsWinInBlackJack)
						GameManager.State.Loot.Remove(AsksLootId);
				}
				else
					FailSnitch(false);
                
                // A blackjack win discounts only one payday, whether the payment is accepted or
                // refused.
                IsWinInBlackJack = false;
			});
		});
	}

    public void FailSnitch(bool refuseToPlay)
    {
        string message;
        if (refuseToPlay)
            message = TextDatabase.Localize("RefuseToPlaySnitchMessage");
        else
            message = TextDatabase.Localize("RefuseToPaySnitchMessage");

        // The snitch state changes only in the window's callback, while the happiness drop below
        // runs right away.
        BaseWindowSingleton<EmployeeMessageWindow>.Instance.Show(CurrentSnitch, message, false, () =>
		{
			IsFail = true;
			CurrentSnitch.Stats.MakeDisloyalForever();
			CurrentSnitch.IsSnitch = false;
			CurrentSnitch = null;
		});

		// Each employee, the snitch included, loses one happiness; ChangeHappiness leaves anyone
		// at 0 or 11 unchanged.
		foreach (Employee officer in GameManager.State.Employees.Employees)
			officer.Stats.ChangeHappiness(-1);
	}
}
