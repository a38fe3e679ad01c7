/*
 * Holds the player's serializable money, tab, salary, debt and arrest state, and drives the daily
 * events tied to them. The day loop calls InitializeNewDay first, which sets payday salary, the
 * weekly Fry payment countdown, the scripted story messages and the food delivery window.
 * StartTheDay then pays the salary, checks arrest conditions and gives the moneylender a chance to
 * collect. Most visible effects go through DayManager.ScheduleAction or MessageList, so windows
 * open later in the day rather than during these calls. EarnMoney and SpendMoney are the shared
 * paths that keep Money, MoneySpent, the global stats and the debt check consistent.
 */
using System;

[Serializable]
public class Jack
{
	public Jack()
	{
		this.MaxSalary = this.Salary;
		this.ArrestReason = ArrestReasons.None;
	}

	public bool IsBoss { get; set; }

	public int Money { get; set; }

	public int Tabs { get; set; }

	public int CompetitionTabs { get; set; }

	public int CarterRemainingTabs { get; set; }

	public int CarterCompetitionTabs { get; set; }

	public int Salary { get; set; }

	public int MaxSalary { get; set; }

	public int OutstandingSalray { get; set; }

	public int MoneySpent { get; set; }

	public ArrestReasons ArrestReason { get; set; }

	public bool IsFoodDeliveryAvailable { get; set; }

	public bool KillingPatientsAvailable { get; set; }

	public bool FryIsUnpaid { get; set; }

	public bool FryRulesShown { get; set; }

	public int MoneylenderDebt { get; set; }

	public int lentMoneyCount { get; set; }

	public int LosingTabsDaysInARow { get; set; }

	public void OnDeserialization()
	{
	}

	/// <summary>
	/// Must run before StartTheDay, because StartTheDay only pays the salary if OutstandingSalray
	/// was set here on payday.
	/// </summary>
	public void InitializeNewDay()
	{
		if (GameManager.State.IsPayday)
		{
			this.OutstandingSalray = this.Salary;
		}
		this.DoFryPayments();
		// DoMessages runs before the flag below is cleared, so on FoodDeliveryEndDay it still sees
		// IsFoodDeliveryAvailable as true and shows the end message.
		this.DoMessages();
		if (GameManager.State.Day == GameParametersDatabase.Instance.FoodDeliveryStartDay)
		{
			this.IsFoodDeliveryAvailable = true;
		}
		// This check comes after the start check, so if both days were equal the service would end
		// up unavailable.
		if (GameManager.State.Day == GameParametersDatabase.Instance.FoodDeliveryEndDay)
		{
			this.IsFoodDeliveryAvailable = false;
		}
	}

	public void StartTheDay()
	{
		if (this.OutstandingSalray > 0)
		{
			this.DoSalary();
		}
		if (GameManager.State.Day == GameParametersDatabase.Instance.CompetitionStartDay)
		{
			DayManager.ScheduleAction(0f, delegate()
			{
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(TextDatabase.Localize("CarterCompetitionTitle", true), null, TextDatabase.Localize("CarterCompetitionMessage", true), AssetCategory.Messages, "CarterCompetition", null, MessageItemTypes.Generic, null, null);
			});
		}
		// Having fewer than two living officers on the current shift overrides any earlier reason.
		// A reason set elsewhere also leads to arrest here, because the field is only checked,
		// never cleared.
		if (GameManager.State.Employees.CurrentShift.FindAll((Employee c) => c.Type == ResourceTypes.Officer && !c.IsDead).Count < 2)
		{
			this.ArrestReason = ArrestReasons.TooFewCops;
		}
		if (this.ArrestReason != ArrestReasons.None)
		{
			this.Arrest();
		}
		// Earning zero leaves Money unchanged but runs the moneylender check once per day, even
		// when no income arrived.
		this.EarnMoney(0);
	}

	/// <summary>
	/// The debt check runs on every earning, so the collection message appears once Money covers
	/// MoneylenderDebt. For example, with a debt of 9000, Money going from 8500 to 9200 triggers
	/// it.
	/// </summary>
	public void EarnMoney(int amount)
	{
		this.Money += amount;
		GameSettings.Current.GlobalStats.MoneyEarned += amount;
		if (this.MoneylenderDebt > 0 && this.Money >= this.MoneylenderDebt)
		{
			this.DoMoneylenderCameForDebt();
		}
	}

	/// <summary>
	/// No balance check is made, so Money can drop below zero.
	/// </summary>
	public void SpendMoney(int amount)
	{
		this.Money -= amount;
		this.MoneySpent += amount;
		SoundEffectManager.PlaySound("SpendMoney", true, true);
	}

	public void SpendTabs(int amount)
	{
		this.Tabs -= amount;
		SoundEffectManager.PlaySound("SpendTab", true, true);
	}

	/// <summary>
	/// Fry payments fall every 7 days from FirstFryPaymentDay, and the loop finds the next one on
	/// or after today. For example, with a first day of 7 and today being day 12, paymentDay
	/// becomes 14 and daysLeft is 2, so the warning is shown. Before the first payment day the loop
	/// does not run, and daysLeft may exceed 2.
	/// </summary>
	private void DoFryPayments()
	{
		int paymentDay = GameParametersDatabase.Instance.FirstFryPaymentDay;
		while (paymentDay < GameManager.State.Day)
		{
			paymentDay += 7;
		}
		int daysLeft = paymentDay - GameManager.State.Day;
		if (daysLeft > 2)
		{
			return;
		}
		if (daysLeft <= 2)
		{
			this.DoFryWarningMessage(daysLeft);
		}
		// Only on the payment day itself does the loan offer come, followed by the payment prompt.
		// Declining the prompt leaves FryIsUnpaid set for other code to act on.
		if (daysLeft == 0)
		{
			this.DoMoneylenderOffer();
			DayManager.ScheduleAction(20f, delegate()
			{
				int amount = GameParametersDatabase.Instance.FryPaymentAmount;
				BaseWindowSingleton<ConfirmationWithImageWindow>.Instance.Show(TextDatabase.Localize("FryMessageTitle", true), string.Empty, TextDatabase.Localize("FryMessagePay", true), AssetCategory.Messages, "FryPayment", amount, string.Empty, string.Empty, delegate(bool paid)
				{
					if (paid)
					{
						this.SpendMoney(amount);
						AchievementsManager.UnlockAchievement(Achievements.FriedChicken);
					}
					else
					{
						this.FryIsUnpaid = true;
					}
				}, true);
			});
		}
	}

	/// <summary>
	/// The first warning ever shown replaces the countdown text with the rules text. The image key
	/// still uses the remaining days, for example "FryMoney2".
	/// </summary>
	private void DoFryWarningMessage(int remaingingDays)
	{
		string message;
		if (!this.FryRulesShown)
		{
			this.FryRulesShown = true;
			message = TextDatabase.Localize("FryMessageRules", true);
		}
		else
		{
			message = TextDatabase.Localize("FryMessage" + remaingingDays, true);
		}
		DayManager.ScheduleAction(0f, delegate()
		{
			BaseWindowSingleton<GenericMessageWindow>.Instance.Show(TextDatabase.Localize("FryMessageTitle", true), string.Empty, message, AssetCategory.Messages, "FryMoney" + remaingingDays, null, MessageItemTypes.Generic, null, null);
		});
	}

	/// <summary>
	/// The offer is only made when Money is below the Fry amount, fewer than two offers have been
	/// shown and no debt is open.
	/// </summary>
	private void DoMoneylenderOffer()
	{
		if (this.Money >= GameParametersDatabase.Instance.FryPaymentAmount || this.lentMoneyCount >= 2 || this.MoneylenderDebt > 0)
		{
			return;
		}
		DayManager.ScheduleAction(GameUtilities.DataTimeToGameTime(10f), delegate()
		{
			// Random.Range with ints excludes the upper bound, so the loan is 4000 to 10000 and
			// the interest is 2000 to 5000, in steps of 1000. For example, 6000 plus 3000 gives a
			// debt of 9000.
			int amount = UnityEngine.Random.Range(4, 11) * 1000;
			int interest = UnityEngine.Random.Range(2, 6) * 1000;
			string message = string.Format(TextDatabase.Localize("MoneylenderOfferMessage", true), GameUtilities.FormatMoney(amount), GameUtilities.FormatMoney(interest));
			BaseWindowSingleton<ConfirmationWithImageWindow>.Instance.Show(TextDatabase.Localize("MoneylenderOfferTitle", true), TextDatabase.Localize("MoneylenderName", true), message, AssetCategory.Messages, "MoneylenderOffer", 0, string.Empty, string.Empty, delegate(bool accepted)
			{
				if (accepted)
				{
					// EarnMoney runs before the debt is set, so this earning cannot trigger
					// collection of the loan just taken.
					this.EarnMoney(amount);
					this.MoneylenderDebt = amount + interest;
				}
				// An offer counts toward the limit of two whether it is accepted or declined.
				this.lentMoneyCount++;
			}, true);
		});
	}

	private void DoMoneylenderCameForDebt()
	{
		int firstPaymentDay = GameParametersDatabase.Instance.FirstFryPaymentDay;
		// isPaymentDay is true on every weekly payment day counted from FirstFryPaymentDay. On such a day
		// collection is skipped unless a collection is already pending.
		bool isPaymentDay = GameManager.State.Day - firstPaymentDay >= 0 && (GameManager.State.Day - firstPaymentDay) % 7 == 0;
		if (isPaymentDay && !this.waitForReturnDebt)
		{
			return;
		}
		// Once set, this flag lets collection proceed even on a payment day. Each call that
		// reaches here adds a debt message to the list.
		this.waitForReturnDebt = true;
		MessageList.Instance.AddNewMessage(TextDatabase.Localize("MoneylenderDebtTitle", true), string.Empty, MessageItemTypes.Generic, delegate
		{
			string message = string.Format(TextDatabase.Localize("MoneylenderDebtMessage", true), GameUtilities.FormatMoney(this.MoneylenderDebt));
			BaseWindowSingleton<GenericMessageWindow>.Instance.Show(TextDatabase.Localize("MoneylenderDebtTitle", true), TextDatabase.Localize("MoneylenderName", true), message, AssetCategory.Messages, "MoneyLenderDebt", string.Empty, MessageItemTypes.Generic, delegate
			{
				// The whole debt is taken when the player closes the message, whatever Money holds
				// at that moment.
				this.SpendMoney(this.MoneylenderDebt);
				this.MoneylenderDebt = 0;
			}, null);
		}, null);
	}

	/// <summary>
	/// These are one-off story messages keyed to fixed day numbers, each scheduled for its own time
	/// of that day.
	/// </summary>
	private void DoMessages()
	{
		if (GameManager.State.Day == 35)
		{
			string title = TextDatabase.Localize("HendersonPlanTitle", true);
			string message = TextDatabase.Localize("HendersonPlanMessage", true);
			DayManager.ScheduleAction(0f, delegate()
			{
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, null, message, AssetCategory.Messages, "HendersonPlan", null, MessageItemTypes.Generic, null, null);
			});
		}
		if (GameManager.State.Day == 38)
		{
			string title = TextDatabase.Localize("BombDeliveryTitle", true);
			string message = TextDatabase.Localize("BombDeliveryMessage", true);
			string msgSender = TextDatabase.Localize("BombDeliverySender", true);
			float dayLengthInHours = GameManager.State.DayLengthInHours;
			// Scheduled half an hour before DayLengthInHours, so the message comes near the end of
			// the day.
			DayManager.ScheduleAction(dayLengthInHours - 0.5f, delegate()
			{
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, msgSender, message, AssetCategory.Messages, "BombDelivery", null, MessageItemTypes.Generic, null, null);
			});
		}
		if (GameManager.State.Day == 39)
		{
			string title = TextDatabase.Localize("FinalBattlePreliminaryTitle", true);
			string message = TextDatabase.Localize("FinalBattlePreliminaryMessage", true);
			DayManager.ScheduleAction(0f, delegate()
			{
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, null, message, AssetCategory.Messages, "FinalBattle", null, MessageItemTypes.Generic, null, null);
			});
		}
		if (GameManager.State.Day == 11)
		{
			string title = TextDatabase.Localize("JackParanoia1Title", true);
			string message = TextDatabase.Localize("JackParanoia1Message", true);
			DayManager.ScheduleAction(GameUtilities.DataTimeToGameTime(23f), delegate()
			{
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, null, message, AssetCategory.Messages, "JackParanoia1", null, MessageItemTypes.Generic, null, null);
			});
		}
		if (GameManager.State.Day == 20)
		{
			string title = TextDatabase.Localize("JackParanoia2Title", true);
			string message = TextDatabase.Localize("JackParanoia2Message", true);
			DayManager.ScheduleAction(GameUtilities.DataTimeToGameTime(21f), delegate()
			{
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, null, message, AssetCategory.Messages, "JackParanoia2", null, MessageItemTypes.Generic, null, null);
			});
		}
		if (GameManager.State.Day == GameParametersDatabase.Instance.FoodDeliveryEndDay && this.IsFoodDeliveryAvailable)
		{
			string title = TextDatabase.Localize("FoodDeliveryEndTitle", true);
			string msgSender = TextDatabase.Localize("FoodDeliveryEndSender", true);
			string message = TextDatabase.Localize("FoodDeliveryEndMessage", true);
			DayManager.ScheduleAction(0f, delegate()
			{
				BaseWindowSingleton<GenericMessageWindow>.Instance.Show(title, msgSender, message, AssetCategory.Messages, "FoodDeliveryEnd", null, MessageItemTypes.Generic, null, null);
			});
		}
	}

	/// <summary>
	/// Jack is arrested for the reason set: the game ends with that reason's message once the day
	/// has started.
	/// </summary>
	private void Arrest()
	{
		// The enum name becomes part of the text key, for example "GameOverTooFewCopsTitle".
		string title = TextDatabase.Localize("GameOver" + this.ArrestReason + "Title", true);
		string description = TextDatabase.Localize("GameOver" + this.ArrestReason + "Description", true);
		DayManager.ScheduleAction(0f, delegate()
		{
			BaseWindowSingleton<GameOverWindow>.Instance.Show(title, description, true);
		});
	}

	/// <summary>
	/// Pays the salary set on payday into Jack's money and shows it once the day has started.
	/// </summary>
	private void DoSalary()
	{
		// Clearing OutstandingSalray before earning makes sure the salary is paid only once, even
		// if StartTheDay is called again the same day.
		int salary = this.OutstandingSalray;
		this.OutstandingSalray = 0;
		this.EarnMoney(salary);
		DayManager.ScheduleAction(0f, delegate()
		{
			BaseWindowSingleton<MoneyRecievedWindow>.Instance.ShowSalary(salary);
		});
	}

	/// <summary>
	/// Not set back to false anywhere in this class.
	/// </summary>
	private bool waitForReturnDebt;
}
