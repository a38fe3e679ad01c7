/*
 * Models one hired officer, built from a database entry looked up by id, and tracks their daily
 * attendance, day-off requests, injuries, death and road accidents. Fields read from that entry
 * live in a non-serialized field, so OnDeserialization must restore it after loading before any of
 * those fields are used. InitializeNewDay clears the per-day flags that GetReadyForWork, SendHome
 * and DenyGoingHome then set for the day. During a call, SendToCall picks a travel time at which
 * UpdateTheCall runs a single accident check, which can end in GetInjured or Kill.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class Employee : Resource, System.IEquatable<Employee>, System.IComparable<Employee>
{
	[System.NonSerialized]
	private EmployeeData data;

	private float timeToCheckForAccident;

	public Employee()
	{
	}

	public Employee(string id)
	{
		Id = id;
		// Stats, Items and the preset-based setup below all read from this entry, so it must be
		// loaded first.
		data = EmployeeDatabase.Instance[Id];
		Stats = new UnitStats(data);
		// Copies the database inventory into a new list, so giving items back leaves the database
		// list unchanged.
		Items = new List<TacticsItems>(data.Inventory);
		RemainedUniqueReasons = new List<int>();
		// Only characters with a unique preset get the pool of six unique day-off reasons.
		// GetReadyForWork draws from this pool.
		if (HasUniqueCharacterPreset)
		{
			for (int i = 1; i <= 6; i++)
			{
				RemainedUniqueReasons.Add(i);
			}
		}
		CanGetTired = true;
		FatigueMultiplier = 1;
		if (CharacterPreset == global::CharacterPreset.Strauss)
		{
			Stats.CopStinks = true;
		}
	}

	public string Id { get; set; }

	public string ReplacementId { get; set; }

	public string FirstName
	{
		get
		{
			// A non-empty ReplacementId takes the place of Id for the name and portrait lookups
			// below.
			if (!string.IsNullOrEmpty(ReplacementId))
			{
				return TextDatabase.Localize(ReplacementId + "_NAME");
			}
			return TextDatabase.Localize(Id + "_NAME");
		}
	}

	public string Surname
	{
		get
		{
			if (!string.IsNullOrEmpty(ReplacementId))
			{
				return TextDatabase.Localize(ReplacementId + "_SURNAME");
			}
			return TextDatabase.Localize(Id + "_SURNAME");
		}
	}

	public string FullName
	{
		get
		{
			// East Asian languages join the two names with a dot instead of a space.
			if (TextDatabase.Instance.IsEastAsianLanguage)
			{
				return FirstName + "." + Surname;
			}
			return FirstName + " " + Surname;
		}
	}

	[XmlIgnore]
	public Sprite Portrait
	{
		get
		{
			if (!string.IsNullOrEmpty(ReplacementId))
			{
				return EmployeeDatabase.Instance.GetEmployeePortrait(ReplacementId, Stats.IsLoyal, UniformIndex);
			}
			return EmployeeDatabase.Instance.GetEmployeePortrait(Id, Stats.IsLoyal, UniformIndex);
		}
	}

	public Sprite PortraitWide
	{
		get
		{
			if (!string.IsNullOrEmpty(ReplacementId))
			{
				return EmployeeDatabase.Instance.GetEmployeePortraitWide(ReplacementId, Stats.IsLoyal, UniformIndex);
			}
			return EmployeeDatabase.Instance.GetEmployeePortraitWide(Id, Stats.IsLoyal, UniformIndex);
		}
	}

	public Sprite PortraitBig
	{
		get
		{
			if (!string.IsNullOrEmpty(ReplacementId))
			{
				return EmployeeDatabase.Instance.GetEmployeePortraitBig(ReplacementId, Stats.IsLoyal, UniformIndex);
			}
			return EmployeeDatabase.Instance.GetEmployeePortraitBig(Id, Stats.IsLoyal, UniformIndex);
		}
	}

	[XmlIgnore]
	public AgeGroups Age
	{
		get
		{
			// Age and the next three properties read the database entry, so they need data to be
			// set, either by the constructor or by OnDeserialization.
			return data.Age;
		}
	}

	[XmlIgnore]
	public GenderTypes Gender
	{
		get
		{
			return data.Gender;
		}
	}

	[XmlIgnore]
	public BodyTypes Body
	{
		get
		{
			return data.Body;
		}
	}

	[XmlIgnore]
	public SkinColors SkinColor
	{
		get
		{
			return data.SkinColor;
		}
	}

	public UnitStats Stats { get; set; }

	public List<TacticsItems> Items { get; set; }

	public int SuccessfulAssignments { get; set; }

	public int FailedAssignments { get; set; }

	public int FailedAssignmentsInARow { get; set; }

	public int NumberOfDaysWorked { get; set; }

	public bool EverStartedTheDay { get; set; }

	public bool IsOrderedToWork { get; set; }

	public int WorkingDaysInARow { get; set; }

	[XmlIgnore]
	public bool IsWorkingToday { get; set; }

	[XmlIgnore]
	public bool SentHome { get; private set; }

	[XmlIgnore]
	public bool IsAbsentWitoutProperReason { get; set; }

	[XmlIgnore]
	public int AssignmentsToday { get; set; }

	public bool IsDead { get; set; }

	public int DayDied { get; set; }

	public bool HasPaidFuneral { get; set; }

	public bool HadFuneral { get; set; }

	public bool NeedsReplacement { get; set; }

	public int NumAccidents { get; set; }

	public int InjuredDays { get; set; }

	[XmlIgnore]
	public bool Injured
	{
		get
		{
			return InjuredDays > 0;
		}
	}

	[XmlIgnore]
	public bool IsHealthy
	{
		get
		{
			return !IsDead && !Injured;
		}
	}

	[XmlIgnore]
	public bool HealedFromInjury { get; private set; }

	[XmlIgnore]
	public bool IsAvailable
	{
		get
		{
			// Stricter than IsHealthy: also excludes fired officers and those out on a mission.
			return !IsDead && !Injured && !IsFired && !IsOnAMission;
		}
	}

	[XmlIgnore]
	public bool IsReservedForAssult
	{
		get
		{
			return GameManager.State.Assaults.ActiveAssault != null && GameManager.State.Assaults.ActiveAssault.IsCopAssigned(this);
		}
	}

	[XmlIgnore]
	public bool CanGetTired { get; set; }

	[XmlIgnore]
	public int TabsPrice
	{
		get
		{
			// Grows by one for each hired candidate and for each day after the first. For example,
			// a base of 10 with 2 hires on day 4 gives 10 + 2 + 3 = 15.
			return data.TabsPrice + GameManager.State.Employees.Candidates.HiredCount + GameManager.State.Day - 1;
		}
	}

	public static bool IsMissionEmployee(string id)
	{
		return false;
	}

	public int HireDay { get; set; }

	public bool IsFired { get; set; }

	public bool IsSnitch { get; set; }

	public int SnitchHireDay { get; set; }

	[XmlIgnore]
	public InvestigationActions InvestigationAction { get; set; }

	public bool CannotBeFiredOrKilled { get; set; }

	[XmlIgnore]
	public int DayOffReasonIndex { get; private set; }

	[XmlIgnore]
	public bool IsTellingTruthForDayOff { get; private set; }

	[XmlIgnore]
	public int CharacterPreset
	{
		get
		{
			return data.CharacterPreset;
		}
	}

	[XmlIgnore]
	public bool HasUniqueCharacterPreset
	{
		get
		{
			return CharacterPreset > 0;
		}
	}

	public List<int> RemainedUniqueReasons { get; set; }

	public bool CanWearVariousUniform { get; set; }

	public int UniformIndex { get; set; }

	public int CharacterMessagesShown { get; set; }

	public bool WatchedCopDie { get; set; }

	public bool WatchedSuspectEscape { get; set; }

	public bool WatchedCivilianDie { get; set; }

	public bool HasUniqueMorningMessage { get; set; }

	public int FatigueMultiplier { get; set; }

	[XmlIgnore]
	public int FoodPreferenceIndex { get; set; }

	[XmlIgnore]
	public string FoodPreferenceText
	{
		get
		{
			// Zero means no preference. Otherwise the absolute value selects the entry and the
			// sign is passed as the flag, so -3 asks for entry 3 with false.
			if (FoodPreferenceIndex == 0)
			{
				return TextDatabase.Localize("CopNoPreference");
			}
			return FoodOrderDatabase.GetPreferenceText(Mathf.Abs(FoodPreferenceIndex), FoodPreferenceIndex > 0);
		}
	}

	[XmlIgnore]
	public EmployeeOccupations Occupation { get; set; }

	[XmlIgnore]
	public float OccupationRemaining { get; set; }

	[XmlIgnore]
	public int OccupationDuration { get; set; }

	[XmlIgnore]
	public bool ForcedToWork { get; set; }

	public void OnDeserialization()
	{
		// Restores the non-serialized database entry and lets Stats rebuild what it takes from it.
		data = EmployeeDatabase.Instance[Id];
		Stats.OnDeserialization(data);
	}

	public void InitializeNewDay()
	{
		ShouldBeRemoved = false;
		CanGetTired = true;
		SentHome = false;
		IsAbsentWitoutProperReason = false;
		DayOffReasonIndex = 0;
		Stats.IsDrunk = false;
		// Cleared before the injury countdown so it is true only on the day the injury ends.
		HealedFromInjury = false;
		AssignmentsToday = 0;
		FatigueMultiplier = 1;
		if (Injured)
		{
			// For example, InjuredDays 1 becomes 0 here, which marks the officer healed and
			// ordered to work.
			InjuredDays--;
			if (!Injured)
			{
				Stats.GetAlcoholicForInjury();
				HealedFromInjury = true;
				IsOrderedToWork = true;
			}
		}
		// Each witnessed event feeds the alcoholism check once and then clears its flag, so it
		// counts only on the next morning.
		if (WatchedCopDie)
		{
			Stats.GetAlcoholicForCopDeath();
			WatchedCopDie = false;
		}
		if (WatchedCivilianDie)
		{
			Stats.GetAlcoholicForCivilianDeath();
			WatchedCivilianDie = false;
		}
		if (WatchedSuspectEscape)
		{
			Stats.GetAlcoholicForSuspectEscape();
			WatchedSuspectEscape = false;
		}
		// Strauss stinks again every day, as in the constructor.
		if (CharacterPreset == global::CharacterPreset.Strauss)
		{
			Stats.CopStinks = true;
		}
	}

	public void ConcludeTheDay()
	{
		if (IsWorkingToday)
		{
			WorkingDaysInARow++;
		}
		else
		{
			WorkingDaysInARow = 0;
		}
		// The roll is 1 to 8 and is moved up by one when it reaches the current index. With index
		// 3, a roll of 2 stays 2 and a roll of 3 becomes 4, so for an index from 1 to 9 the new
		// uniform always differs from the current one.
		if (CanWearVariousUniform && CharacterPreset == 8)
		{
			int roll = UnityEngine.Random.Range(1, 9);
			UniformIndex = ((roll >= UniformIndex) ? (roll + 1) : roll);
		}
	}

	/// <summary>
	/// Returns true if the officer comes in and false if they stay home. The checks run in order
	/// and the first match decides. Assault duty and the final day always bring the officer in, as
	/// does a pending unique morning message or the day the injury healed.
	/// </summary>
	public bool GetReadyForWork()
	{
		GoBackInstantly();
		EverStartedTheDay = true;
		if (IsReservedForAssult || GameManager.State.Day == GameParametersDatabase.Instance.NumDays)
		{
			if (Stats.IsAlcoholic)
			{
				Stats.IsDrunk = true;
			}
			return true;
		}
		if (HasUniqueMorningMessage)
		{
			HasUniqueMorningMessage = false;
			return true;
		}
		if (Injured)
		{
			return false;
		}
		if (HealedFromInjury)
		{
			if (Stats.IsAlcoholic)
			{
				Stats.IsDrunk = true;
			}
			return true;
		}
		// Random.Range with ints excludes 100, so rolls run from 0 to 99. A stay-home chance of 10
		// matches rolls 0 to 10, which is 11 in 100.
		if (UnityEngine.Random.Range(0, 100) <= Stats.GetChanceOfStayingHome())
		{
			return false;
		}
		Stats.GetAlcoholicForComingToWorkTired();
		// No day-off request is rolled on day 1.
		bool asksForDayOff = GameManager.State.Day != 1 && UnityEngine.Random.Range(0f, 100f) <= Stats.Laziness.GetDayOffChance();
		// Once the Neptune start day is reached and those reasons are not yet active, every
		// officer without a unique preset asks for a day off.
		if (GameManager.State.Day >= GameParametersDatabase.Instance.NeptuneStartDay && !GameManager.State.Employees.NeptuneDayOffReasonsActivated && !HasUniqueCharacterPreset)
		{
			asksForDayOff = true;
		}
		if (asksForDayOff)
		{
			if (HasUniqueCharacterPreset)
			{
				// A unique character with no reasons left stays home instead of asking.
				if (RemainedUniqueReasons.Count == 0)
				{
					return false;
				}
				// The reason is drawn from the remaining pool, and the character tells the truth
				// with a 70 percent chance.
				DayOffReasonIndex = RemainedUniqueReasons.PopRandomItem();
				IsTellingTruthForDayOff = ((UnityEngine.Random.Range(0f, 100f) < 70f) ? true : false);
			}
			else
			{
				DayOffReasonIndex = GameManager.State.Employees.GetGenericDayOffReason();
				// Zero from the generic source means no reason was given, and the officer stays
				// home.
				if (DayOffReasonIndex == 0)
				{
					return false;
				}
			}
		}
		if (Stats.IsAlcoholic)
		{
			Stats.IsDrunk = true;
		}
		return true;
	}

	public void SendHome()
	{
		IsWorkingToday = false;
		SentHome = true;
		IsAbsentWitoutProperReason = false;
		// Zero means the officer came in without asking for a day off, so happiness does not
		// change.
		if (DayOffReasonIndex != 0)
		{
			// Sending home a truthful unique character raises happiness by 2, and sending home a
			// liar lowers it by 2. DenyGoingHome applies the opposite changes.
			if (HasUniqueCharacterPreset)
			{
				if (IsTellingTruthForDayOff)
				{
					Stats.ChangeHappiness(2);
				}
				else
				{
					Stats.ChangeHappiness(-2);
				}
			}
			else
			{
				// Reason indexes start at 1 because 0 means no reason, hence the minus one.
				DayOffReasonData dayOffReasonData = DayOffReasonDatabase.Instance.Items[DayOffReasonIndex - 1];
				if (dayOffReasonData.Severity == DayOffReasonSeverity.Truth)
				{
					Stats.ChangeHappiness(-1);
				}
			}
		}
	}

	public void DenyGoingHome()
	{
		if (DayOffReasonIndex != 0)
		{
			if (HasUniqueCharacterPreset)
			{
				if (IsTellingTruthForDayOff)
				{
					Stats.ChangeHappiness(-2);
				}
				else
				{
					Stats.ChangeHappiness(2);
				}
			}
			else
			{
				DayOffReasonData dayOffReasonData = DayOffReasonDatabase.Instance.Items[DayOffReasonIndex - 1];
				if (dayOffReasonData.Severity == DayOffReasonSeverity.Truth)
				{
					Stats.ChangeHappiness(1);
				}
			}
		}
	}

	public void GetInjured(int daysInHospital)
	{
		// Overwrites any injury already running rather than adding to it.
		InjuredDays = daysInHospital;
		GameManager.State.InYourFaceMissions.CheckSpecialConditions();
		DoTutorial();
		string injuryMessageTitle = TextDatabase.Localize("InjuryTitle");
		// The injury message appears one game hour later. If patient killing is available, it
		// offers to kill the officer for the configured price, and accepting schedules a second
		// message an hour after that.
		MessageList.ScheduleNewMessage(injuryMessageTitle, FullName, MessageItemTypes.Generic, delegate
		{
			if (GameManager.State.Jack.KillingPatientsAvailable)
			{
				int killingPrice = GameParametersDatabase.Instance.KillinjuredPrice;
				string text = string.Format(TextDatabase.Localize("InjuryKillOfferMessage" + Gender), FullName, InjuredDays, killingPrice);
				BaseWindowSingleton<ConfirmationWithEmployeeWindow>.Instance.Show(injuryMessageTitle, this, text, AssetCategory.Messages, "Injury", killingPrice, null, null, delegate(bool accept)
				{
					if (accept)
					{
						MessageList.ScheduleNewMessage(injuryMessageTitle, FullName, MessageItemTypes.Generic, delegate
						{
							AchievementsManager.UnlockAchievement(Achievements.AvanesTheDripper);
							Kill();
							// Set after Kill so the dead officer is marked for replacement.
							NeedsReplacement = true;
							string title = TextDatabase.Localize("InjuryKillDoneTitle");
							string message = string.Format(TextDatabase.Localize("InjuryKillDoneMessage" + Gender), FullName);
							BaseWindowSingleton<EmployeeDiedOrInjuredWindow>.Instance.Show(title, message, AssetCategory.Messages, "InjuryDeath", this, null, null);
						}, null, GameManager.State.HoursPassed + 1f, null);
					}
				});
			}
			else
			{
				BaseWindowSingleton<EmployeeDiedOrInjuredWindow>.Instance.ShowInjury(this);
			}
		}, null, GameManager.State.HoursPassed + 1f, () => IsDead);
	}

	private void DoTutorial()
	{
		if (!GameSettings.Current.Tutorial.InjuryTutorial)
		{
			DayManager.ScheduleAction(GameManager.State.HoursPassed + 0.5f, delegate
			{
				// Checked again when the action runs, in case the tutorial was shown during the
				// half-hour delay.
				if (!GameSettings.Current.Tutorial.InjuryTutorial)
				{
					BaseWindowSingleton<TutorialMessageWindow>.Instance.Show(true, false, null);
					BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowIcon(TutorialIcons.Injury);
					BaseWindowSingleton<TutorialMessageWindow>.Instance.ShowMessage(TextDatabase.Localize("InuryTutorial"), TutorialArrows.None, new Vector2(0f, -150f), false, delegate
					{
						GameSettings.Current.Tutorial.InjuryTutorial = true;
						// Saving the flag keeps the tutorial from being shown again.
						GameSettings.Current.Save(null);
						BaseWindowSingleton<TutorialMessageWindow>.Instance.Close();
					});
				}
			});
		}
	}

	public void HealFromInjury()
	{
		InjuredDays = 0;
	}

	public void Kill()
	{
		IsDead = true;
		// DayDied keeps the day of death, and the funeral choice follows as a scheduled message.
		DayDied = GameManager.State.Day;
		GameManager.State.Employees.OfficersDied++;
		string title = TextDatabase.Localize("FuneralMessageTitle");
		string point = FullName;
		string eventName = "CopDied";
		Dictionary<string, object> eventValues = new Dictionary<string, object> { { "id", Id }, { "count", 1 } };
		MyAnalytics.CustomEvent(eventName, eventValues);
		MessageList.ScheduleNewMessage(title, point, MessageItemTypes.Generic, delegate
		{
			BaseWindowSingleton<ConfirmationWithEmployeeWindow>.Instance.Show(title, this, string.Format(TextDatabase.Localize("FuneralPreparationMessage"), FullName), AssetCategory.Messages, "DeadCop", GameParametersDatabase.Instance.PaidFuneralPrice, TextDatabase.Localize("FuneralPaidOption"), TextDatabase.Localize("FuneralFreeOption"), delegate(bool chosePaid)
			{
				// Only the paid option spends money. Both choices record the result in
				// HasPaidFuneral.
				if (chosePaid)
				{
					GameManager.State.Jack.SpendMoney(GameParametersDatabase.Instance.PaidFuneralPrice);
				}
				HasPaidFuneral = chosePaid;
			});
		}, null, 0f, null);
		GameManager.State.InYourFaceMissions.CheckSpecialConditions();
	}

	public void Rest()
	{
		// Officers who never started the day gain nothing from resting.
		if (!EverStartedTheDay)
		{
			return;
		}
		Stats.Energy += 3;
	}

	public void ConsumeEnergy(int value, bool endTheDay = false)
	{
		if (!CanGetTired)
		{
			return;
		}
		// At the end of the day the raw value is used. Otherwise preset 6 doubles it, and then
		// FatigueMultiplier applies. For example, 2 becomes 2 × 2 × 2 = 8 when the multiplier is
		// 2.
		if (!endTheDay)
		{
			if (CharacterPreset == 6)
			{
				value *= 2;
			}
			value *= FatigueMultiplier;
		}
		Stats.Energy -= value;
	}

	public void EarnMoney()
	{
	}

	public override void SendToCall(Assignment call, bool canDieOnTheRoad)
	{
		base.SendToCall(call, canDieOnTheRoad);
		// The accident check fires once when TravelTimer reaches a random point from 0.1 to 0.9.
		// Zero turns the check off.
		if (canDieOnTheRoad)
		{
			timeToCheckForAccident = UnityEngine.Random.Range(0.1f, 0.9f);
		}
		else
		{
			timeToCheckForAccident = 0f;
		}
	}

	public override void UpdateTheCall(Assignment call)
	{
		base.UpdateTheCall(call);
		if (!IsDead && !IsGoingBack && timeToCheckForAccident > 0f && TravelTimer >= timeToCheckForAccident)
		{
			// Zeroed before checking so each trip gets at most one accident roll.
			timeToCheckForAccident = 0f;
			CheckForAccident(call);
		}
	}

	public void GiveBackItems()
	{
		for (int i = 0; i < Items.Count; i++)
		{
			GameManager.State.Inventory.Items.Add(Items[i]);
		}
		Items.Clear();
	}

	private void CheckForAccident(Assignment call)
	{
		float accidentChance = 0f;
		if (Stats.IsTired)
		{
			// A tired officer on an energy service call uses its own accident chance instead of
			// the usual no-energy one.
			if (call is FriendAssignment && (call as FriendAssignment).Service == FriendServices.Energy)
			{
				accidentChance += GameParametersDatabase.Instance.CarAccidentChanceWhenTiredForEnergyAssignment;
			}
			else
			{
				accidentChance += GameParametersDatabase.Instance.CarAccidentChanceWhenNoEnergy;
			}
		}
		if (Stats.IsDrunk)
		{
			accidentChance += GameParametersDatabase.Instance.CarAccidentChanceWhenDrunk;
		}
		if (GameManager.State.Employees.IsUsingBadTires)
		{
			// The bad-tires factor multiplies the sum, so an officer who is neither tired nor
			// drunk stays at zero.
			accidentChance *= GameParametersDatabase.Instance.CarAccidentChanceMultiplierBadTires;
		}
		if (CannotBeFiredOrKilled || IsMissionEmployee(Id))
		{
			accidentChance = 0f;
		}
		// The lower bound is above zero, so a chance of 0 can never produce an accident.
		bool hadAccident = UnityEngine.Random.Range(float.Epsilon, 100f) < accidentChance;
		if (hadAccident)
		{
			// Earlier accidents raise the index into the death-chance table, and it stops at the
			// last entry. With three entries and NumAccidents at 5, index 2 is used.
			int index = Mathf.Clamp(NumAccidents, 0, GameParametersDatabase.Instance.CarAccidentDeathChance.Length - 1);
			float deathChance = GameParametersDatabase.Instance.CarAccidentDeathChance[index];
			if (UnityEngine.Random.Range(0f, 100f) < deathChance)
			{
				Kill();
			}
			else
			{
				// The int range excludes 7, so hospital stays last 2 to 6 days.
				GetInjured(UnityEngine.Random.Range(2, 7));
			}
			Call.OnOfficerGotIntoAccident(this);
			BaseWindowSingleton<EmployeeDiedOrInjuredWindow>.Instance.ShowAccident(this);
			NumAccidents++;
		}
	}

	public bool Equals(Employee other)
	{
		// Equality compares only Id, so two instances with the same Id count as equal.
		return other.Id == Id;
	}

	/// <summary>
	/// Orders by Professionalism in ascending order, and a null comes before any employee.
	/// </summary>
	public int CompareTo(Employee other)
	{
		if (other == null)
		{
			return 1;
		}
		if (Stats.Professionalism != other.Stats.Professionalism)
		{
			return Stats.Professionalism.CompareTo(other.Stats.Professionalism);
		}
		return 0;
	}

	public string CharacterPresetMessage(int messageIndex = 1, string insertString = null)
	{
		if (CharacterPreset == 6)
		{
			// For preset 6 the message index comes from days worked, kept between 1 and 6.
			messageIndex = Mathf.Clamp(NumberOfDaysWorked, 1, 6);
		}
		// Builds keys such as "UREASON0006_MESSAGE2", with the preset padded to four digits.
		string text = TextDatabase.Localize(string.Format("UREASON{0:0000}_MESSAGE{1}", CharacterPreset, messageIndex));
		if (!string.IsNullOrEmpty(insertString))
		{
			text = string.Format(text, insertString);
		}
		return text;
	}
}
