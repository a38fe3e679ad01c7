/*
 * Owns the live mission objects and moves them through the game day. Missions start from the day's
 * database list, from the triggers in CheckSpecialConditions, or from
 * TryScheduleNewMissionInstantly; each is built by CreateMission, which records its id in
 * OpenedMissions at once, and DayManager later runs its OnMapUpdate at the chosen hour. A mission
 * joins Missions only when that callback reports success; failures wait in
 * missionsToTryToInitialize, which UpdateTheDay retries. The day hooks forward to every mission in
 * Missions, and OnDeserialization must be called after loading to rebind each mission's data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class InYourFaceManager
{
	public InYourFaceManager()
	{
		this.Missions = new List<InYourFaceBase>();
		this.OpenedMissions = new List<string>();
	}

	/// <summary>
	/// XmlSerializer needs one entry per concrete subclass to read and write this polymorphic list;
	/// each element name matches the id that CreateMission maps to the same class, so a new mission
	/// needs an entry here and a case there.
	/// </summary>
	[XmlArrayItem(ElementName = "IYF0001", IsNullable = true, Type = typeof(InYourFaceMission1))]
	[XmlArrayItem(ElementName = "IYF0002", IsNullable = true, Type = typeof(InYourFaceMission2))]
	[XmlArrayItem(ElementName = "IYF0003", IsNullable = true, Type = typeof(InYourFaceMission3))]
	[XmlArrayItem(ElementName = "IYF0004", IsNullable = true, Type = typeof(InYourFaceMission4))]
	[XmlArrayItem(ElementName = "IYF0005", IsNullable = true, Type = typeof(InYourFaceMission5))]
	[XmlArrayItem(ElementName = "IYF0006", IsNullable = true, Type = typeof(InYourFaceMission6))]
	[XmlArrayItem(ElementName = "IYF0007", IsNullable = true, Type = typeof(InYourFaceMission7))]
	[XmlArrayItem(ElementName = "IYF0008", IsNullable = true, Type = typeof(InYourFaceMission8))]
	[XmlArrayItem(ElementName = "IYF0009", IsNullable = true, Type = typeof(InYourFaceMission9))]
	[XmlArrayItem(ElementName = "IYF0010", IsNullable = true, Type = typeof(InYourFaceMission10))]
	[XmlArrayItem(ElementName = "IYF0011", IsNullable = true, Type = typeof(InYourFaceMission11))]
	[XmlArrayItem(ElementName = "IYF0012", IsNullable = true, Type = typeof(InYourFaceMission12))]
	[XmlArrayItem(ElementName = "IYF0013", IsNullable = true, Type = typeof(InYourFaceMission13))]
	[XmlArrayItem(ElementName = "IYF0014", IsNullable = true, Type = typeof(InYourFaceMission14))]
	[XmlArrayItem(ElementName = "IYF0015", IsNullable = true, Type = typeof(InYourFaceMission15))]
	[XmlArrayItem(ElementName = "IYF0016", IsNullable = true, Type = typeof(InYourFaceMission16))]
	[XmlArrayItem(ElementName = "IYF0017", IsNullable = true, Type = typeof(InYourFaceMission17))]
	[XmlArrayItem(ElementName = "IYF0018", IsNullable = true, Type = typeof(InYourFaceMission18))]
	[XmlArrayItem(ElementName = "IYF0019", IsNullable = true, Type = typeof(InYourFaceMission19))]
	[XmlArrayItem(ElementName = "IYF0020", IsNullable = true, Type = typeof(InYourFaceMission20))]
	[XmlArrayItem(ElementName = "IYF0021", IsNullable = true, Type = typeof(InYourFaceMission21))]
	[XmlArrayItem(ElementName = "IYF0022", IsNullable = true, Type = typeof(InYourFaceMission22))]
	[XmlArrayItem(ElementName = "IYF0023", IsNullable = true, Type = typeof(InYourFaceMission23))]
	[XmlArrayItem(ElementName = "IYF0024", IsNullable = true, Type = typeof(InYourFaceMission24))]
	[XmlArrayItem(ElementName = "IYF0025", IsNullable = true, Type = typeof(InYourFaceMission25))]
	[XmlArrayItem(ElementName = "IYF0026", IsNullable = true, Type = typeof(InYourFaceMission26))]
	[XmlArrayItem(ElementName = "IYF0027", IsNullable = true, Type = typeof(InYourFaceMission27))]
	[XmlArrayItem(ElementName = "IYF0028", IsNullable = true, Type = typeof(InYourFaceMission28))]
	[XmlArrayItem(ElementName = "IYF0029", IsNullable = true, Type = typeof(InYourFaceMission29))]
	[XmlArrayItem(ElementName = "IYF0030", IsNullable = true, Type = typeof(InYourFaceMission30))]
	[XmlArrayItem(ElementName = "IYF0031", IsNullable = true, Type = typeof(InYourFaceMission31))]
	[XmlArrayItem(ElementName = "IYF0032", IsNullable = true, Type = typeof(InYourFaceMission32))]
	[XmlArrayItem(ElementName = "IYF0033", IsNullable = true, Type = typeof(InYourFaceMission33))]
	public List<InYourFaceBase> Missions { get; set; }

	/// <summary>
	/// Ids of missions created so far, done or not; grown in CreateMission and only read in this
	/// class, it stops one-off triggers from firing twice.
	/// </summary>
	public List<string> OpenedMissions { get; set; }

	public bool IYF10Accepted { get; set; }

	/// <summary>
	/// Missions come back from XML without their data references, so each re-fetches its data by
	/// Id.
	/// </summary>
	public void OnDeserialization()
	{
		foreach (InYourFaceBase inYourFaceBase in this.Missions)
		{
			inYourFaceBase.OnDeserialization();
		}
	}

	public void InitializeNewDay()
	{
		// Clearing the retry queue drops any mission still waiting from the previous day, while
		// its id stays in OpenedMissions.
		this.missionsToTryToInitialize.Clear();
		List<InYourFaceData> missionsOfTheDay = InYourFaceDatabase.Instance.GetMissionsOfTheDay(GameManager.State.Day);
		foreach (InYourFaceData data in missionsOfTheDay)
		{
			this.ScheduleNewMission(data, -1f);
		}
		// Done missions are dropped before the day hooks run. Missions scheduled just above are
		// not in the list yet, because they are added only when their map update succeeds later,
		// so they miss InitializeNewDay and OnShiftScreen here.
		this.Missions.RemoveAll((InYourFaceBase m) => m.IsDone);
		foreach (InYourFaceBase inYourFaceBase in this.Missions)
		{
			inYourFaceBase.InitializeNewDay();
		}
		foreach (InYourFaceBase inYourFaceBase2 in this.Missions)
		{
			inYourFaceBase2.OnShiftScreen();
		}
	}

	public void StartTheDay()
	{
		// Every listed mission gets its morning message first, then a map update scheduled at its
		// data time, and the trigger check is queued at time 0.
		foreach (InYourFaceBase inYourFaceBase in this.Missions)
		{
			inYourFaceBase.OnMorningMessage();
		}
		foreach (InYourFaceBase mission in this.Missions)
		{
			this.ScheduleAcceptedMission(mission);
		}
		DayManager.ScheduleAction(0f, new Action(this.CheckSpecialConditions));
	}

	public void CheckSpecialConditions()
	{
		// Each trigger fires only while its id is absent from OpenedMissions, and scheduling adds
		// the id, so each fires at most once per game.
		if (!this.OpenedMissions.Contains("IYF0001") && GameManager.State.Loot.Contains("LOOT_VCR"))
		{
			this.ScheduleNewMission(InYourFaceDatabase.Instance["IYF0001"], GameManager.State.HoursPassed + 1f);
		}
		if (!this.OpenedMissions.Contains("IYF0006"))
		{
			int day = GameManager.State.Day;
			// IYF0006 needs at least two investigations that can be worked on and were started
			// before today.
			if (GameManager.State.Investigations.Items.FindAll((Investigation i) => i.CanBeWorkedOn && i.DayStarted < day).Count >= 2)
			{
				this.ScheduleNewMission(InYourFaceDatabase.Instance["IYF0006"], GameManager.State.HoursPassed + 0.25f);
			}
		}
		if (!this.OpenedMissions.Contains("IYF0007"))
		{
			// IYF0007 counts injured cops across all employees, not only the current shift.
			int injuredCount = GameManager.State.Employees.Employees.FindAll((Employee cop) => cop.Injured).Count;
			if (injuredCount >= 3)
			{
				this.ScheduleNewMission(InYourFaceDatabase.Instance["IYF0007"], GameManager.State.HoursPassed + 2f);
			}
		}
		if (!this.OpenedMissions.Contains("IYF0019"))
		{
			int beerCount = 0;
			// Counts LOOT_BEER entries one by one, so three copies of the same item open IYF0019.
			foreach (string b in GameManager.State.Loot)
			{
				if (b == "LOOT_BEER")
				{
					beerCount++;
				}
			}
			if (beerCount >= 3)
			{
				this.ScheduleNewMission(InYourFaceDatabase.Instance["IYF0019"], GameManager.State.HoursPassed + 1f);
			}
		}
		if (!this.OpenedMissions.Contains("IYF0024"))
		{
			// A null gang skips the trigger; the gang's second chance is marked used as the
			// mission is scheduled for the current hour.
			Gang gang = GameManager.State.Gangs["WOODSMEN"];
			if (gang != null && gang.HaveSecondChance)
			{
				gang.UsedSecondChance = true;
				this.ScheduleNewMission(InYourFaceDatabase.Instance["IYF0024"], GameManager.State.HoursPassed);
			}
		}
		if (!this.OpenedMissions.Contains("IYF0027"))
		{
			Gang gang2 = GameManager.State.Gangs["SPINACHBERSERKS"];
			if (gang2 != null && gang2.HaveSecondChance)
			{
				gang2.UsedSecondChance = true;
				this.ScheduleNewMission(InYourFaceDatabase.Instance["IYF0027"], GameManager.State.HoursPassed);
			}
		}
		if (!this.OpenedMissions.Contains("IYF0033") && GameManager.State.Investigations["INV0001"] != null)
		{
			this.ScheduleNewMission(InYourFaceDatabase.Instance["IYF0033"], GameManager.State.HoursPassed);
		}
		// Runs for every listed mission each time this method runs, including calls made from
		// outside the day schedule.
		foreach (InYourFaceBase inYourFaceBase in this.Missions)
		{
			inYourFaceBase.OnSpecialCondition();
		}
	}

	public void UpdateTheDay(float deltaTime)
	{
		// Retries pending missions once enough deltaTime has built up; the excess is discarded, so
		// 0.7 then 0.6 gives 1.3, triggers a pass and resets to 0.
		this.time += deltaTime;
		if (this.time < 1f)
		{
			return;
		}
		this.time = 0f;
		this.missionsToTryToInitializeTemp.Clear();
		// Drains the queue; missions whose map update reports false are collected in the temp
		// list, which becomes the new queue and is retried on the next pass.
		while (this.missionsToTryToInitialize.Count > 0)
		{
			InYourFaceBase mission = this.missionsToTryToInitialize.PopItem<InYourFaceBase>();
			mission.OnMapUpdate(delegate(bool success)
			{
				if (success)
				{
					this.Missions.Add(mission);
					return;
				}
				this.missionsToTryToInitializeTemp.Add(mission);
			});
		}
		this.missionsToTryToInitialize = new List<InYourFaceBase>(this.missionsToTryToInitializeTemp);
	}

	private void OnShiftScreenBeforeAccepted(InYourFaceBase mission)
	{
		// Only IYF0021 gets OnShiftScreen at scheduling time, before it has been placed on the map
		// or listed.
		if (mission.Id == "IYF0021")
		{
			mission.OnShiftScreen();
		}
	}

	public void EndTheDay()
	{
		foreach (InYourFaceBase inYourFaceBase in this.Missions)
		{
			inYourFaceBase.OnEndTheDay();
		}
	}

	public void ConcludeTheDay()
	{
		foreach (InYourFaceBase inYourFaceBase in this.Missions)
		{
			inYourFaceBase.OnConcludeTheDay();
		}
	}

	private void ScheduleAcceptedMission(InYourFaceBase mission)
	{
		InYourFaceData inYourFaceData = InYourFaceDatabase.Instance[mission.Id];
		// Hour is the data time converted to game time plus a random 0 to 1, clamped to between 0
		// and DayLengthInHours - 1; the callback is null, so the result is ignored and nothing is
		// added to the list again.
		float b = Mathf.Clamp(GameUtilities.DataTimeToGameTime(inYourFaceData.Time) + UnityEngine.Random.Range(0f, 1f), 0f, GameManager.State.DayLengthInHours - 1f);
		DayManager.ScheduleAction(b, delegate()
		{
			mission.OnMapUpdate(null);
		});
	}

	public void ScheduleNewMission(InYourFaceData data, float overrideTime = -1f)
	{
		InYourFaceBase mission = this.CreateMission(data);
		float missionTime = InYourFaceManager.GetMissionTime(data);
		// -1 is the sentinel for no override; any other value replaces the computed hour as given.
		if (overrideTime != -1f)
		{
			missionTime = overrideTime;
		}
		DayManager.ScheduleAction(missionTime, delegate()
		{
			mission.OnMapUpdate(delegate(bool success)
			{
				if (success)
				{
					this.Missions.Add(mission);
					return;
				}
				this.missionsToTryToInitialize.Add(mission);
			});
		});
		this.OnShiftScreenBeforeAccepted(mission);
	}

	public bool TryScheduleNewMissionInstantly(string id)
	{
		// Unlike ScheduleNewMission, this refuses an id already opened by returning false,
		// schedules at the current hour, and skips OnShiftScreenBeforeAccepted.
		if (this.OpenedMissions.Contains(id))
		{
			return false;
		}
		InYourFaceData data = InYourFaceDatabase.Instance[id];
		InYourFaceBase mission = this.CreateMission(data);
		float hoursPassed = GameManager.State.HoursPassed;
		DayManager.ScheduleAction(hoursPassed, delegate()
		{
			mission.OnMapUpdate(delegate(bool success)
			{
				if (success)
				{
					this.Missions.Add(mission);
					return;
				}
				this.missionsToTryToInitialize.Add(mission);
			});
		});
		return true;
	}

	private InYourFaceBase CreateMission(InYourFaceData data)
	{
		// The id is recorded before the switch, so the mission counts as opened even while its map
		// update is still pending or failing.
		this.OpenedMissions.Add(data.Id);
		InYourFaceBase inYourFaceBase = null;
		switch (data.Id)
		{
		case "IYF0001":
			inYourFaceBase = new InYourFaceMission1();
			break;
		case "IYF0002":
			inYourFaceBase = new InYourFaceMission2();
			break;
		case "IYF0003":
			inYourFaceBase = new InYourFaceMission3();
			break;
		case "IYF0004":
			inYourFaceBase = new InYourFaceMission4();
			break;
		case "IYF0005":
			inYourFaceBase = new InYourFaceMission5();
			break;
		case "IYF0006":
			inYourFaceBase = new InYourFaceMission6();
			break;
		case "IYF0007":
			inYourFaceBase = new InYourFaceMission7();
			break;
		case "IYF0008":
			inYourFaceBase = new InYourFaceMission8();
			break;
		case "IYF0009":
			inYourFaceBase = new InYourFaceMission9();
			break;
		case "IYF0010":
			inYourFaceBase = new InYourFaceMission10();
			break;
		case "IYF0011":
			inYourFaceBase = new InYourFaceMission11();
			break;
		case "IYF0012":
			inYourFaceBase = new InYourFaceMission12();
			break;
		case "IYF0013":
			inYourFaceBase = new InYourFaceMission13();
			break;
		case "IYF0014":
			inYourFaceBase = new InYourFaceMission14();
			break;
		case "IYF0015":
			inYourFaceBase = new InYourFaceMission15();
			break;
		case "IYF0016":
			inYourFaceBase = new InYourFaceMission16();
			break;
		case "IYF0017":
			inYourFaceBase = new InYourFaceMission17();
			break;
		case "IYF0018":
			inYourFaceBase = new InYourFaceMission18();
			break;
		case "IYF0019":
			inYourFaceBase = new InYourFaceMission19();
			break;
		case "IYF0020":
			inYourFaceBase = new InYourFaceMission20();
			break;
		case "IYF0021":
			inYourFaceBase = new InYourFaceMission21();
			break;
		case "IYF0022":
			inYourFaceBase = new InYourFaceMission22();
			break;
		case "IYF0023":
			inYourFaceBase = new InYourFaceMission23();
			break;
		case "IYF0024":
			inYourFaceBase = new InYourFaceMission24();
			break;
		case "IYF0025":
			inYourFaceBase = new InYourFaceMission25();
			break;
		case "IYF0026":
			inYourFaceBase = new InYourFaceMission26();
			break;
		case "IYF0027":
			inYourFaceBase = new InYourFaceMission27();
			break;
		case "IYF0028":
			inYourFaceBase = new InYourFaceMission28();
			break;
		case "IYF0029":
			inYourFaceBase = new InYourFaceMission29();
			break;
		case "IYF0030":
			inYourFaceBase = new InYourFaceMission30();
			break;
		case "IYF0031":
			inYourFaceBase = new InYourFaceMission31();
			break;
		case "IYF0032":
			inYourFaceBase = new InYourFaceMission32();
			break;
		case "IYF0033":
			inYourFaceBase = new InYourFaceMission33();
			break;
		}
		// An id outside these cases leaves the reference null, so data.Id must be one of IYF0001
		// to IYF0033.
		inYourFaceBase.Initialize(data);
		return inYourFaceBase;
	}

	private static float GetMissionTime(InYourFaceData data)
	{
		float missionTime = 0f;
		// A Time of 0 means no fixed time and gives a random hour from 1 to DayLengthInHours - 1.
		// Otherwise the converted time gets up to one hour of jitter and is clamped, so with a 12
		// hour day a converted 10.5 lands between 10.5 and 11.
		if (data.Time != 0f)
		{
			missionTime = Mathf.Clamp(GameUtilities.DataTimeToGameTime(data.Time) + UnityEngine.Random.Range(0f, 1f), 0f, GameManager.State.DayLengthInHours - 1f);
		}
		else
		{
			missionTime = UnityEngine.Random.Range(1f, GameManager.State.DayLengthInHours - 1f);
		}
		return missionTime;
	}

	/// <summary>
	/// Collects failures during one UpdateTheDay pass before they replace the queue.
	/// </summary>
	private List<InYourFaceBase> missionsToTryToInitializeTemp = new List<InYourFaceBase>();

	/// <summary>
	/// Missions whose map update reported false, waiting for UpdateTheDay; cleared when a new day
	/// starts.
	/// </summary>
	private List<InYourFaceBase> missionsToTryToInitialize = new List<InYourFaceBase>();

	/// <summary>
	/// deltaTime accumulated since the last retry pass.
	/// </summary>
	private float time;
}
