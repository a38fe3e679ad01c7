/*
 * Keeps the game's tunable numbers, colors and calendar settings in one asset that sheet data
 * fills in and that the rest of the game reads through a lazily loaded Instance. The start and
 * snow dates are derived from the year, month and day fields, and GetCarterPoints turns the
 * per-day competition ranges into a random score. Loading goes through the ISheetDataLoader hooks:
 * Load copies sheet values onto this object and SaveData writes the asset back, while the other
 * hooks do nothing.
 */
using System;
using UnityEngine;

public class GameParametersDatabase : ScriptableObject, ISheetDataLoader
{
	/// <summary>
	/// The colors are serialized privately and exposed only through the read-only color properties
	/// near the end of the class.
	/// </summary>
	[SerializeField]
	private Color invesigationColor;

	[SerializeField]
	private Color sideQuestColor;

	[SerializeField]
	private Color platinumSideQuestColor;

	[SerializeField]
	private Color silverSideQuestColor;

	[Space]
	public int Energy1AlcoholismChance;

	public int Energy2AlcoholismChance;

	public int Energy3AlcoholismChance;

	public int CopDeathAlcoholismChance;

	public int CivilianDeathAlcoholismChance;

	public int SuspectEscapeAlcoholismChance;

	public int InjuryAlcoholismChance;

	[Space]
	public int QuestSuccessChance0;

	public int QuestSuccessChance1;

	public int QuestSuccessChance2;

	public int QuestSuccessChance3;

	[Space(20f)]
	public int SnowStartingMonth;

	public int SnowStartingDayOfMonth;

	[Space]
	public int CriminalsArrestedTabs;

	public int CriminalsKilledTabs;

	public int GuiltyVerdictsTabs;

	public int GangsDestroyedTabs;

	public int CrimesIgnoredTabs;

	public int InvestigationsIgnoredTabs;

	public int CriminalsEscapedTabs;

	public int CopsInjuredTabs;

	public int CopsDiedTabs;

	public int CiviliansDiedTabs;

	[Space]
	public int BatonPrice;

	public int ShockerPrice;

	public int PepperSprayPrice;

	public int TaserPrice;

	public int TaserCartridgePrice;

	public int StunGrenadePrice;

	/// <summary>
	/// Cache for the Instance property; it stays null until first access.
	/// </summary>
	private static GameParametersDatabase instance = null;

	private const string AssetName = "GameParametersDatabase";

	private const string MenuName = "This is the Police/Game Parameters...";

	[Space(20f)]
	public int StartingYear = 1985;

	public int StartingMonth = 7;

	public int StartingDay = 1;

	public int NumDays = 180;

	public int ShortDayStartHour = 10;

	public int ShortDayLengthInHours = 10;

	public float ShortDayActualLengthInSeconds = 100f;

	public int FullDayStartHour = 7;

	public int FullDayLengthInHours = 19;

	public int FullDayStartingDay = 6;

	public float FullDayActualLengthInSeconds = 180f;

	public int NightStartHour = 18;

	public int OfficialWorkDayEndHour = 17;

	public int ShortDay2StartHour = 13;

	public int ShortDay2LengthInHours = 12;

	public int ShortDay2ActualLengthInSeconds = 100;

	public int ShortDay3StartHour = 17;

	public int ShortDay3LengthInHours = 8;

	public int ShortDay3ActualLengthInSeconds = 80;

	public int ShortDay4StartHour = 20;

	public int ShortDay4LengthInHours = 5;

	public int ShortDay4ActualLengthInSeconds = 50;

	[Space(20f)]
	public float CrimeWarningTime = 30f;

	public float CrimeCriticalTime = 10f;

	[SerializeField]
	private Color[] crimeColors = new Color[3];

	[SerializeField]
	private Color[] crimeTextColors = new Color[3];

	[Space(20f)]
	public int MaxCopCandidates = 4;

	public int SnitchSalary = 500;

	public int SnitchPayDay = 1;

	public int SnitchKillChanceIncreaseEachDay = 1;

	public int SnitchOfferToPlayBlackjackDay = 8;

	[Space(20f)]
	public float CallTravelSpeed = 30f;

	public float CallExecutionDuration = 5f;

	public float CarAccidentChanceWhenNoEnergy = 50f;

	public float CarAccidentChanceWhenTiredForEnergyAssignment = 5f;

	public float CarAccidentChanceWhenDrunk = 50f;

	public float CarAccidentChanceMultiplierBadTires = 2f;

	/// <summary>
	/// Seven entries by default; the inspector or loaded data can change the count.
	/// </summary>
	public float[] CarAccidentDeathChance = new float[7]
	{
		1f,
		50f,
		60f,
		70f,
		80f,
		90f,
		99f
	};

	public int FuneralDay = 3;

	[Space(20f)]
	public int EmployeeMaxEnergy = 6;

	public int EmployeeTiredEnergyLevel = 3;

	[Space(20f)]
	public int FoodDeliveryStartDay = 16;

	public int FoodDeliveryEndDay = 23;

	public int TabsScreenLastDay = 28;

	public int GameIntroductionDay = 2;

	public int PoliceStationIntroductionDay = 3;

	public int InvestigationIntroductionDay = 4;

	public int GangIntroductionDay = 5;

	[Space(20f)]
	public int MinProfessionalism = 20;

	public int LevelUpProfessionalism = 50;

	public int TacticsProfessionalismAward = 50;

	public int TacticsProfessionalismPenalty = -20;

	public int AssaultProfessionalismAward = 100;

	public int AssaultProfessionalismPenalty = -20;

	public int CrimeProfessionalismAward = 20;

	public int CrimeProfessionalismPenalty = -20;

	public int InvestigationArrestProfessionalismAward = 20;

	public int InvestigationArrestProfessionalismPenalty = -20;

	public int CaseClosedProfessionalismAward = 20;

	public int CaseClosedProfessionalismPenalty = -20;

	public int JudgeBribe = 1000;

	[Space(20f)]
	public int InitialMoneyInBank = 1000;

	public int InitialTabs = 50;

	public int InitialSalary = 1000;

	public int PayDay = 5;

	[Space(20f)]
	public int SalaryPenaltyPercent1 = -20;

	public int SalaryPenaltyPercent2 = -20;

	[Space(20f)]
	public int HireSnitchPrice = 200;

	[Space(20f)]
	public int TortureChurchLocationPrice = 200;

	public int TortureBarnLocationPrice = 300;

	public int TortureMorgueLocationPrice = 150;

	public int TortureMedicalDossierPrice = 30;

	[Space(20f)]
	public int PokerLimit1 = 10000;

	public int PokerLimit2 = 20000;

	public int PokerLimit3 = 30000;

	public int PokerMinimumBet = 100;

	[Space]
	public int PaidFuneralPrice = 100;

	public int KillinjuredPrice = 100;

	public int SniperStartDay = 10;

	[Space]
	public int CompetitionStartDay = 8;

	public int CompetitionCarterMin1 = 1;

	public int CompetitionCarterMax1 = 1;

	public int CompetitionCarterMin2 = 2;

	public int CompetitionCarterMax2 = 2;

	public int CompetitionCarterMin3 = 3;

	public int CompetitionCarterMax3 = 3;

	public int CompetitionCarterMin4 = 4;

	public int CompetitionCarterMax4 = 4;

	public int CompetitionCarterMin5 = 5;

	public int CompetitionCarterMax5 = 5;

	public int CompetitionCarterMin6 = 6;

	public int CompetitionCarterMax6 = 6;

	public int CompetitionCarterMin7 = 7;

	public int CompetitionCarterMax7 = 7;

	[Space]
	public int FirstFryPaymentDay = 8;

	public int FryPaymentAmount = 20000;

	public int VinylStartDay = 8;

	public int NeptuneStartDay = 8;

	public int PercyBrtotherBackFromVocationDay = 10;

	[Space]
	public int StinkyArrivalDay = 11;

	public float StinkyArrivalTime = 8f;

	public int SuperstitiousArrivalDay = 18;

	public float SuperstitiousArrivalTime = 8f;

	public int LosesThingsArrivalDay = 26;

	public float LosesThingsArrivalTime = 8f;

	public float DartsPlayerArrivalTime = 8f;

	public int CharlieArrivalDay = 7;

	public float CharlieArrivalTime = 8f;

	[Space]
	public int TacticsFailPenalty = -25;

	/// <summary>
	/// Built anew on each read, so edits to the three fields show at once.
	/// </summary>
	public DateTime StartingDate => new DateTime(StartingYear, StartingMonth, StartingDay);

	public Color[] CrimeColors => crimeColors;

	public Color[] CrimeTextColors => crimeTextColors;

	public Color InvesigationColor => invesigationColor;

	public Color SideQuestColor => sideQuestColor;

	public Color PlatinumSideQuestColor => platinumSideQuestColor;

	public Color SilverSideQuestColor => silverSideQuestColor;

	/// <summary>
	/// Uses StartingYear rather than a separate snow year, so a snow month earlier than
	/// StartingMonth lands before StartingDate.
	/// </summary>
	private DateTime SnowStartingDate => new DateTime(StartingYear, SnowStartingMonth, SnowStartingDayOfMonth);

	/// <summary>
	/// Counts the start day as day 1. If snow falls 10 days after StartingDate, the difference is
	/// 10 and the result is 11. Snow on the start day itself gives 1, and an earlier date gives
	/// zero or less.
	/// </summary>
	public int SnowStartingDay => (SnowStartingDate - StartingDate).Days + 1;

	/// <summary>
	/// Shifts the game day so that CompetitionStartDay becomes competition day 1. It then draws
	/// from that day's Min..Max range, with +1 on Max because the int overload of
	/// UnityEngine.Random.Range excludes its upper bound. Days before the start, or more than six
	/// days after it, fall to the default and score 0. Example: start 8 and day 10 become day 3,
	/// which yields a value from CompetitionCarterMin3 to CompetitionCarterMax3, that is 3 with the
	/// defaults.
	/// </summary>
	public int GetCarterPoints(int day, int tabsDifference)
	{
		day = day - CompetitionStartDay + 1;
		switch (day)
		{
		case 1:
			return UnityEngine.Random.Range(CompetitionCarterMin1, CompetitionCarterMax1 + 1);
		case 2:
			return UnityEngine.Random.Range(CompetitionCarterMin2, CompetitionCarterMax2 + 1);
		case 3:
			return UnityEngine.Random.Range(CompetitionCarterMin3, CompetitionCarterMax3 + 1);
		case 4:
			return UnityEngine.Random.Range(CompetitionCarterMin4, CompetitionCarterMax4 + 1);
		case 5:
			return UnityEngine.Random.Range(CompetitionCarterMin5, CompetitionCarterMax5 + 1);
		case 6:
			return UnityEngine.Random.Range(CompetitionCarterMin6, CompetitionCarterMax6 + 1);
		case 7:
		{
			// On the final day the drawn score is kept only if it plus tabsDifference stays
			// positive. Otherwise the result is the absolute tabsDifference plus 1 to 5. Example:
			// rivalScore 7 and tabsDifference -10 give -3, so the return is 10 plus 1..5, which is
			// 11 to 15.
			int rivalScore = UnityEngine.Random.Range(CompetitionCarterMin7, CompetitionCarterMax7 + 1);
			if (rivalScore + tabsDifference > 0)
			{
				return rivalScore;
			}
			return Mathf.Abs(tabsDifference) + UnityEngine.Random.Range(1, 6);
		}
		default:
			return 0;
		}
	}

	/// <summary>
	/// Loads or creates the asset by AssetName on first use and returns the cached object
	/// afterwards.
	/// </summary>
	public static GameParametersDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<GameParametersDatabase>(AssetName);
			}
			return instance;
		}
	}

	/// <summary>
	/// Passes this object and every sheet row to CustomObjectJsonLoader.Load; no other hook here
	/// touches the values.
	/// </summary>
	void ISheetDataLoader.Load(LitJson.JsonData[] data)
	{
		CustomObjectJsonLoader.Load(this, data);
	}

	/// <summary>
	/// Keeps only the text before the first colon, trimmed, so " ID7 : note" becomes "ID7"; text
	/// without a colon is only trimmed. A null string throws NullReferenceException.
	/// </summary>
	private static void CleanupId(ref string text)
	{
		text = text.Split(':')[0].Trim();
	}

	/// <summary>
	/// The error, flush, discard and post-process hooks are empty, so values written by Load stay
	/// as they are.
	/// </summary>
	void ISheetDataLoader.HadError()
	{
	}

	void ISheetDataLoader.FlushData()
	{
	}

	void ISheetDataLoader.DiscardUnflushedData()
	{
	}

	void ISheetDataLoader.PostProcess()
	{
	}

	/// <summary>
	/// Persists this asset through DataAssetManager.
	/// </summary>
	void ISheetDataLoader.SaveData()
	{
		DataAssetManager.SaveAsset(this);
	}
}
