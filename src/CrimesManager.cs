/*
 * Builds each day's list of police calls and plays out a single call from dispatch to report.
 * CrimesManager takes the crimes fixed to the current day, then draws random real and false crimes
 * from a per-week pool and places each one in the widest free time gap. When officers arrive at a
 * Crime, it either files a false-alarm report or runs a TextQuest. ExecuteResult turns the quest
 * outcome into professionalism changes, loot, witness flags and statistics. CrimeResults flags are
 * read through CrimeResultsExtensions, and building a ProfessionalismChange applies the change to
 * the cop right away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// A call whose time comes from its data or from a caller. Cops is rebuilt on arrival, and Result
/// is filled by the failure path or the quest path before the report window reads it.
/// </summary>
public class Crime : TimedAssignment
{
	private const string TitleFormat = "{0} ({1})";

	private CrimeData data;
	/// <summary>
	/// Fraction of the return trip at which gangs take revenge, picked in SendOfficers. It is set
	/// to -1 once it fires so it fires only once, and the default 0 never fires.
	/// </summary>
	private float timeToGangRevenge;

	public Crime(CrimeData data, float overrideTime = -1)
	{
		this.data = data;
		this.Id = data.Id;
		Location = new Location(LocationDatabase.Instance[data.LocationId]);
		// An override of 0 or less, including the default -1, falls back to the data time.
		// AddRandomCrime passes the time it picked here.
		if (overrideTime > 0f)
		{
			this.Time = overrideTime;
		}
		else
		{
			Time = GameUtilities.DataTimeToGameTime(data.Time);
			// Adds a random offset between 0 and 1, then clamps so the call starts no later than
			// half an hour before the day ends. With a 10-hour day, a data time that lands at 9.8
			// becomes 9.5.
			this.Time += Random.Range(0f, 1f);
			this.Time = Mathf.Clamp(Time, 0f, GameManager.State.DayLengthInHours - 0.5f);
		}

		this.RemainingTime = data.Duration;

		Cops = new List<Employee>();
		Result = new CrimeResult();
	}

	public string CrimeType => data.CrimeType;

	public override string Title => string.Format(TitleFormat, TextDatabase.Localize(CrimeType), CrimeType);

	public int Professionalism
	{
		get
		{
			// During the first seven days, values above 50 are lowered by 50, so 80 on day 3 reads
			// as 30 while 50 stays 50. Before the game is initialized, the data value is returned
			// unchanged.
			int professionalism = data.Professionalism;
			if (professionalism > 50 && GameManager.GameInitialized && GameManager.State.Day <= 7)
			{
				professionalism -= 50;
			}

			return professionalism;
		}
	}

	public bool IsFalseAlarm => data.IsFalseAlarm;

	public List<Employee> Cops { get; private set; }
	public bool HasSniper { get; private set; }


	public CrimeResult Result { get; private set; }

	public bool CivilianCanDie => data.HasCivilians;

	public bool FirstCall { get; set; }

	public override void SendOfficers(List<Resource> resources)
	{
		base.SendOfficers(resources);

		if (IsFalseAlarm)
		{
			GameManager.State.Stats.FalseAlarmsAnswered++;
		}

		// Picked again on each dispatch; OnOfficersGoingBack compares it with the trip progress.
		timeToGangRevenge = Random.Range(0.1f, 0.9f);
	}

	protected override void OnOfficersArrived()
	{
		// GetCops runs first so that dead cops are dropped from the resources before energy is
		// spent and before the quest sees the squad.
		GetCops();

		foreach (Employee cop in Cops)
		{
			if (!cop.IsDead)
			{
				cop.ConsumeEnergy(1, false);
			}
		}

		if (IsFalseAlarm)
		{
			// False alarms skip the quest. The report text comes from a localized key built from
			// the crime Id, and clicking the message opens the report window.
			Result.ReportText = TextDatabase.Localize(Id + "_REPORT");

			MessageList.Instance.AddNewMessage(Title, string.Empty, MessageItemTypes.Crime, () =>
			{
				BaseWindowSingleton<CrimeReportWindow>.Instance.Show(this);
			});

			FinishCall();
		}
		else
		{
			var quest = new TextQuest(this);
			MapSoundManager.OnTextQuest();
			// FinishCall runs before ExecuteResult, so the call is closed before the report window
			// is shown. The cop the quest used last gets the larger professionalism award.
			quest.Run(() =>
			{
				FinishCall();
				ExecuteResult(quest.LastUsedCop);
			});
		}
	}

	/// <summary>
	/// Rebuilds Cops and HasSniper from AllocatedResources and removes dead employees from the
	/// resources themselves. A Sniper only sets the flag and never joins Cops.
	/// </summary>
	private void GetCops()
	{
		AllocatedResources.RemoveAll(e => e is Employee && (e as Employee).IsDead);

		Cops.Clear();
		HasSniper = false;

		for (int i = 0; i < AllocatedResources.Count; i++)
		{
			var cop = AllocatedResources[i] as Employee;
			if (cop != null)
			{
				Cops.Add(cop);
			}
			else if (AllocatedResources[i] is Sniper)
			{
				HasSniper = true;
			}
		}
	}

	protected override void FailBecauseNoCopsArrived()
	{
		// An unanswered false alarm only posts its report; no statistics change.
		if (IsFalseAlarm)
		{
			Result.ReportText = TextDatabase.Localize(Id + "_REPORT");

			MessageList.Instance.AddNewMessage(Title, string.Empty, MessageItemTypes.Crime, () =>
			{
				BaseWindowSingleton<CrimeReportWindow>.Instance.Show(this);
			});
		}
		else
		{
			GameManager.State.Stats.LegitimateCallsUnaswered++;
			GameManager.State.DayStats.CrimesIgnored++;

			// With civilians present the outcome is End16 with the civilian-dead text, otherwise
			// End13 with the suspect-escaped text. SaveStats then counts whatever flags that value
			// carries.
			if (data.HasCivilians)
			{
				Result.Result = CrimeResults.End16;
				Result.ReportText = TextDatabase.Localize("CrimeReportCivilianDead");
			}
			else
			{
				Result.Result = CrimeResults.End13;
				Result.ReportText = TextDatabase.Localize("CrimeReportSuspectEscaped");
			}
			SaveStats(Result.Result);

			MessageList.Instance.AddNewMessage(Title, string.Empty, MessageItemTypes.Crime, () =>
			{
				BaseWindowSingleton<CrimeReportWindow>.Instance.Show(this);
			});
		}
	}

	protected override void OnOfficersGoingBack()
	{
		// Progress runs from 0 at the scene to 1 at home. With TravelDuration 10 and TravelTimer 6
		// it is 0.4, which triggers any threshold of 0.4 or less.
		float progress = 1 - TravelTimer / TravelDuration;
		if (progress >= timeToGangRevenge && timeToGangRevenge > 0f)
		{
			timeToGangRevenge = -1f;
			foreach (Gang gang in GameManager.State.Gangs.Items)
			{
				// Every gang in the state receives the same cop list.
				gang.TakeRevenge(Cops);
			}
		}
	}

	private void ExecuteResult(Employee lastUsedCop)
	{
		Debug.Log("Crime results: " + Result.Result);

		// One multiplier, 1 or 2, is computed for the whole squad and applied to every living
		// cop's gain or loss.
		int profMultiplier = ProfessionalismChange.GetProfessionalismMultiplier(Cops, Result.Result.IsSuccess());
		int count = 0;
		bool hasInjured = false;

		foreach (var cop in Cops)
		{
			if (cop.IsDead)
			{
				continue;
			}

			if (cop.Injured)
			{
				hasInjured = true;
			}
			count += 1;
			if (Result.Result.IsSuccess())
			{
				int profGain = GameParametersDatabase.Instance.CrimeProfessionalismAward;
				// Only the last cop the quest used gets a bonus: double the award when SuspectDead
				// is set (checked first), otherwise triple when SuspectArrested is set. With an
				// award of 10, an arrest and multiplier 2, that cop gains 60 and each other living
				// cop gains 20.
				if (cop == lastUsedCop)
				{
					if (Result.Result.Has(CrimeResults.SuspectDead))
					{
						profGain = GameParametersDatabase.Instance.CrimeProfessionalismAward * 2;
					}
					else if (Result.Result.Has(CrimeResults.SuspectArrested))
					{
						profGain = GameParametersDatabase.Instance.CrimeProfessionalismAward * 3;
					}
				}

				profGain *= profMultiplier;
				// Constructing ProfessionalismChange applies the change to the cop's stats at
				// once. The dictionary keeps one entry per cop Id.
				Result.ProfessionalismChanges[cop.Id] = new ProfessionalismChange(cop, profGain);
			}
			else
			{
				// On failure, every living cop gets the penalty, scaled by the same multiplier.
				int profLoss = GameParametersDatabase.Instance.CrimeProfessionalismPenalty;
				profLoss *= profMultiplier;
				Result.ProfessionalismChanges[cop.Id] = new ProfessionalismChange(cop, profLoss);
			}

			// Each witness flag is set on every living cop present when the matching result flag
			// is set.
			if (Result.Result.Has(CrimeResults.CopsDead))
			{
				cop.WatchedCopDie = true;
			}

			if (Result.Result.Has(CrimeResults.CiviliansDead))
			{
				cop.WatchedCivilianDie = true;
			}

			if (Result.Result.Has(CrimeResults.SuspectEscaped))
			{
				cop.WatchedSuspectEscape = true;
			}
		}

		// If any living cop ended up injured but the result lacks CopsInjured, CopsDead is cleared
		// and CopsInjured is set, so the result reports injuries instead of deaths.
		if (hasInjured && !Result.Result.Has(CrimeResults.CopsInjured))
		{
			Result.Result &= ~CrimeResults.CopsDead;
			Result.Result |= CrimeResults.CopsInjured;
		}

		// Loot goes both to the global pool and to the report, but only when at least one living
		// cop was there and the suspect did not escape.
		if (count > 0 && !Result.Result.Has(CrimeResults.SuspectEscaped))
		{
			GameManager.State.Loot.AddRange(data.Loot);

			foreach (string loot in data.Loot)
			{
				Result.FoundLoot.Add(loot);
			}
		}

		// If the suspect was either arrested or killed, the merchants check conditions tied to
		// this crime type.
		CrimeResults majorCriminalCondition = CrimeResults.SuspectArrested | CrimeResults.SuspectDead;
		if ((Result.Result & majorCriminalCondition) != 0)
		{
			GameManager.State.Merchants.CheckForSpecialConditions(CrimeType);
		}

		// Statistics are saved after the injury adjustment above, so they count the adjusted
		// flags.
		SaveStats(Result.Result);

		BaseWindowSingleton<CrimeReportWindow>.Instance.Show(this);

		MapSoundManager.OnCrimeFinished(this);

		TryOpenRelatedIYF();
	}

	public void TryOpenRelatedIYF()
	{
		// Schedules the mission with a 20% chance, and only for crimes with civilians where none
		// died.
		bool open = Random.value < 0.2f;

		if (open && CivilianCanDie && !Result.Result.Has(CrimeResults.CiviliansDead))
		{
			GameManager.State.InYourFaceMissions.TryScheduleNewMissionInstantly("IYF0018");
		}
	}

	/// <summary>
	/// Each set flag adds one to its day counter. The whole result is then counted once, as solved
	/// or failed, by IsSuccess.
	/// </summary>
	private void SaveStats(CrimeResults result)
	{
		if (result.Has(CrimeResults.SuspectEscaped))
		{
			GameManager.State.DayStats.CriminalsEscaped++;
		}
		if (result.Has(CrimeResults.CiviliansDead))
		{
			GameManager.State.DayStats.CiviliansDied++;
		}
		if (result.Has(CrimeResults.SuspectDead))
		{
			GameManager.State.DayStats.CriminalsKilled++;
		}
		if (result.Has(CrimeResults.SuspectArrested))
		{
			GameManager.State.DayStats.CriminalsArrested++;
		}
		if (result.Has(CrimeResults.CopsInjured))
		{
			GameManager.State.DayStats.CopsInjured++;
		}
		if (result.Has(CrimeResults.CopsDead))
		{
			GameManager.State.DayStats.CopsDied++;
		}
		if (result.IsSuccess())
		{
			GameManager.State.Stats.CrimesSolved++;
		}
		else
		{
			GameManager.State.Stats.CrimesFailed++;
		}
	}
}

/// <summary>
/// Outcome record read by the report window: result flags, report text, loot found, and
/// professionalism changes keyed by cop Id.
/// </summary>
public class CrimeResult
{
	public CrimeResults Result;
	public string ReportText;

	public List<string> FoundLoot = new List<string>();
	public List<Employee> DeadCops = new List<Employee>();
	public List<Employee> InjuredCops = new List<Employee>();

	public Dictionary<string, ProfessionalismChange> ProfessionalismChanges = new Dictionary<string, ProfessionalismChange>();
}

public static class CrimeResultsExtensions
{
	/// <summary>
	/// True when any bit of value is set, so a multi-flag value matches on any one of its flags.
	/// </summary>
	public static bool Has(this CrimeResults result, CrimeResults value)
	{
		return (result & value) != 0;
	}

	/// <summary>
	/// Success needs CiviliansLive plus either SuspectArrested or SuspectDead. A result without
	/// CiviliansLive is never a success.
	/// </summary>
	public static bool IsSuccess(this CrimeResults result)
	{
		if (result.Has(CrimeResults.CiviliansLive) &&
			(result.Has(CrimeResults.SuspectArrested) || result.Has(CrimeResults.SuspectDead)))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Matches exact single flags only. A combined value, such as arrested plus civilians alive,
	/// falls through and throws.
	/// </summary>
	public static bool IsGoodResult(this CrimeResults result)
	{
		switch (result)
		{
			case CrimeResults.SuspectArrested:
			case CrimeResults.SuspectDead:
			case CrimeResults.CopsLive:
			case CrimeResults.CiviliansLive:
				return true;

			case CrimeResults.SuspectEscaped:
			case CrimeResults.CopsDead:
			case CrimeResults.CopsInjured:
			case CrimeResults.CiviliansDead:
				return false;
		}

		throw new Exception("Invalid result: " + result);
	}

	/// <summary>
	/// Also expects a single flag. Only the three suspect outcomes have a wide variant, and
	/// CopsLive or any combination throws.
	/// </summary>
	public static Sprite GetImage(this CrimeResults result, bool wide)
	{
		switch (result)
		{
			case CrimeResults.SuspectArrested:
				return wide ? CrimeDatabase.Instance.SuspectArrestedWide : CrimeDatabase.Instance.SuspectArrested;

			case CrimeResults.SuspectEscaped:
				return wide ? CrimeDatabase.Instance.SuspectEscapedWide : CrimeDatabase.Instance.SuspectEscaped;

			case CrimeResults.SuspectDead:
				return wide ? CrimeDatabase.Instance.SuspectDeadWide : CrimeDatabase.Instance.SuspectDead;

			case CrimeResults.CiviliansLive:
				return CrimeDatabase.Instance.CiviliansLive;

			case CrimeResults.CiviliansDead:
				return CrimeDatabase.Instance.CiviliansDead;

			case CrimeResults.CopsDead:
				return CrimeDatabase.Instance.CopsDead;

			case CrimeResults.CopsInjured:
				return CrimeDatabase.Instance.CopsInjured;
		}

		throw new Exception("Invalid result: " + result);
	}
}

/// <summary>
/// Records a cop's professionalism before the change, and the change that was actually applied.
/// </summary>
public struct ProfessionalismChange
{
	public int Original;
	public int Change;

	public ProfessionalismChange(Employee cop, int change)
	{
		Original = cop.Stats.Professionalism;
		// This is a lower bound only: the change can never take professionalism below
		// MinProfessionalism. With a minimum of 0 and a current value of 15, a change of -40
		// becomes -15.
		change = Mathf.Clamp(change, GameParametersDatabase.Instance.MinProfessionalism - cop.Stats.Professionalism, int.MaxValue);
		Change = change;

		// A change of exactly 0 takes the else branch and counts as a failed assignment.
		if (change > 0)
		{
			cop.Stats.GainProfessionalism(change);

			cop.SuccessfulAssignments += 1;

			cop.FailedAssignmentsInARow = 0;
		}
		else
		{
			cop.Stats.LoseProfessionalism(-change);
			cop.FailedAssignments += 1;
			cop.FailedAssignmentsInARow += 1;
		}
	}

	/// <summary>
	/// Returns 2 only when the call succeeded, at least two living cops were sent, one living cop
	/// has CharacterPreset 12, and no non-null cop in the list, living or dead, is Female. In that
	/// case it also sets ShouldShowFeministMessage; otherwise it returns 1.
	/// </summary>
	public static int GetProfessionalismMultiplier(List<Employee> cops, bool isSuccess)
	{
		int profMultiplier = 1;
		{
			bool allGentlemen = true;
			int count = 0;
			Employee womanEmployee = null;
			foreach (Employee cop in cops)
			{
				if (cop != null && !cop.IsDead)
				{
					count++;
					if (cop.CharacterPreset == 12)
					{
						womanEmployee = cop;
					}
				}
				if (cop != null && cop.Gender == GenderTypes.Female)
				{
					allGentlemen = false;
				}
			}
			if (womanEmployee != null && allGentlemen && count >= 2 && isSuccess)
			{
				GameManager.State.Employees.ShouldShowFeministMessage = true;
				profMultiplier = 2;
			}
		}
		return profMultiplier;
	}
}

/// <summary>
/// Serializable so the weekly pools survive saves. Ids are removed as they are used, so each pooled
/// crime appears at most once per week.
/// </summary>
[Serializable]
public class CrimesManager
{
	public CrimesManager()
	{
		WeekCrimeIds = new List<string>();
		WeekFalseCrimeIds = new List<string>();
	}

	public List<string> WeekCrimeIds { get; set; }

	public List<string> WeekFalseCrimeIds { get; set; }

	public int CurrentWeek { get; set; }

	/// <summary>
	/// Builds the day's calls sorted by time. Fixed crimes come first, then random ones drawn from
	/// the week pools are inserted one at a time, so each insertion sees the ones before it. The
	/// earliest call is flagged FirstCall.
	/// </summary>
	public List<Crime> GetTodayCrimes()
	{
		var result = new List<Crime>();

		var dayCrimes = CrimeDatabase.Instance.GetItemsForDay(GameManager.State.Day);
		foreach (var crimeData in dayCrimes)
		{
			var crime = new Crime(crimeData);
			result.Add(crime);
		}
		result.Sort((c1, c2) => c1.Time.CompareTo(c2.Time));

		// false alarms and random crimes for this week
		InitializeWeek();

		var workCrimes = new List<CrimeData>();
		var afterWorkCrimes = new List<CrimeData>();
		var allDayCrimes = new List<CrimeData>();

		// The schedule gives a count, capped by what is left in the pool. Each popped id is sorted
		// into a bucket by its time range, and an unknown range throws.
		int realCrimesCount = CrimeScheduleDatabase.Instance.GetTodayRandomRealCrimes(GameManager.State.Day);
		for (int i = 0; i < realCrimesCount && WeekCrimeIds.Count > 0; i++)
		{
			var id = WeekCrimeIds.PopRandomItem();
			var data = CrimeDatabase.Instance[id];
			switch (data.TimeRange)
			{
				case TimeRanges.AllDay:
					allDayCrimes.Add(data);
					break;

				case TimeRanges.Work:
					workCrimes.Add(data);
					break;

				case TimeRanges.AfterWork:
					afterWorkCrimes.Add(data);
					break;

				default:
					throw new Exception("Invalid time range:" + data.TimeRange);
			}
		}

		// False alarms share the same buckets, so they are placed exactly like real crimes.
		int falseCrimesCount = CrimeScheduleDatabase.Instance.GetTodayRandomFalseCrimes(GameManager.State.Day);
		for (int i = 0; i < falseCrimesCount && WeekFalseCrimeIds.Count > 0; i++)
		{
			var id = WeekFalseCrimeIds.PopRandomItem();
			var data = CrimeDatabase.Instance[id];
			switch (data.TimeRange)
			{
				case TimeRanges.AllDay:
					allDayCrimes.Add(data);
					break;

				case TimeRanges.Work:
					workCrimes.Add(data);
					break;

				case TimeRanges.AfterWork:
					afterWorkCrimes.Add(data);
					break;

				default:
					throw new Exception("Invalid time range:" + data.TimeRange);
			}
		}

		// Work-hour crimes go between 0 and the official end of the work day, after-work crimes
		// from there to the end of the day, and all-day crimes anywhere. Work crimes are placed
		// first.
		float dayEnd = GameUtilities.DataTimeToGameTime(GameParametersDatabase.Instance.OfficialWorkDayEndHour);
		float dayLengthInHours = GameManager.State.DayLengthInHours;
		foreach (var crimeData in workCrimes)
		{
			AddRandomCrime(crimeData, 0, dayEnd, result);
		}

		foreach (var crimeData in afterWorkCrimes)
		{
			AddRandomCrime(crimeData, dayEnd, dayLengthInHours, result);
		}

		foreach (var crimeData in allDayCrimes)
		{
			AddRandomCrime(crimeData, 0, dayLengthInHours, result);
		}

		if (result.Count > 0)
		{
			result[0].FirstCall = true;
		}

		return result;
	}

	private void InitializeWeek()
	{
		// Days 1 to 7 are week 1, and day 8 starts week 2. The pools are refilled only when the
		// week changes, so leftovers carry over to later days of the same week.
		int week = (GameManager.State.Day - 1) / 7 + 1;
		if (CurrentWeek == week)
		{
			return;
		}

		CurrentWeek = week;

		WeekCrimeIds.Clear();
		WeekFalseCrimeIds.Clear();

		var weekCrimes = CrimeDatabase.Instance.GetItemsForWeek(CurrentWeek);
		foreach (var crime in weekCrimes)
		{
			if (crime.IsFalseAlarm)
			{
				WeekFalseCrimeIds.Add(crime.Id);
			}
			else
			{
				WeekCrimeIds.Add(crime.Id);
			}
		}
	}

	/// <summary>
	/// Picks a time in the widest gap between existing calls inside the range, assuming crimes is
	/// sorted by Time, then adds the call and sorts again.
	/// </summary>
	private void AddRandomCrime(CrimeData data, float rangeStart, float rangeEnd, List<Crime> crimes)
	{
		int largestGapIndex = -1;
		float largestGapSize = 0f;
		float largestGapStart = rangeStart;
		int lastIndexBeforeRangeEnd = -1;
		for (int i = 0; i < crimes.Count; i++)
		{
			float time = crimes[i].Time;
			// Calls at or before rangeStart are ignored, and the scan stops at the first call at
			// or past rangeEnd.
			if (time <= rangeStart)
			{
				continue;
			}

			if (time >= rangeEnd)
			{
				break;
			}

			lastIndexBeforeRangeEnd = i;

			// Gap measured from the previous in-range call, or from rangeStart for the first one.
			float gapSize = time - largestGapStart;
			if (gapSize > largestGapSize)
			{
				largestGapSize = gapSize;
				largestGapIndex = i;
			}
			largestGapStart = time;
		}

		float finalGapStart = rangeStart;
		float finalGapEnd = rangeEnd;
		bool isGapAfterLastCrime = false;
		// If no call lies inside the range, the whole range is the gap.
		if (lastIndexBeforeRangeEnd >= 0)
		{
			var prevCall = crimes[lastIndexBeforeRangeEnd];
			float lastTimeBeforeEnd = prevCall.Time;
			float gapSize = rangeEnd - lastTimeBeforeEnd;
			// The trailing gap wins only when it is strictly larger than the widest inner gap.
			if (gapSize > largestGapSize)
			{
				isGapAfterLastCrime = true;
				finalGapStart = lastTimeBeforeEnd;
			}
		}

		if (!isGapAfterLastCrime && largestGapIndex != -1)
		{
			// in the middle
			if (largestGapIndex > 0)
			{
				// The gap starts at the call before the chosen one. That call may lie before the
				// range, in which case the start is clamped to rangeStart.
				finalGapStart = crimes[largestGapIndex - 1].Time;
			}

			if (finalGapStart < rangeStart)
			{
				finalGapStart = rangeStart;
			}

			finalGapEnd = crimes[largestGapIndex].Time;

			if (finalGapEnd > rangeEnd)
			{
				finalGapEnd = rangeEnd;
			}
		}

		// shrink interval a bit (10%)
		float remove = (finalGapEnd - finalGapStart) * 0.1f;

		// Example: range 0 to 8 with calls at 2 and 5 gives gaps of 2, 3 and a trailing 3. The
		// trailing gap is not strictly larger, so the gap is 2 to 5, 0.3 is trimmed from each
		// side, and the time falls between 2.3 and 4.7.
		float crimeTime = UnityEngine.Random.Range(finalGapStart + remove, finalGapEnd - remove);
		var call = new Crime(data, crimeTime);
		crimes.Add(call);
		crimes.Sort((c1, c2) => c1.Time.CompareTo(c2.Time));
	}
}
