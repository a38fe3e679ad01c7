/*
 * Snapshot of one in-game day: the day number, Jack, inventory, employees and a set of managers,
 * all XML-serializable so the state can be saved and deep-copied. XmlIgnore members (started and
 * ended flags, clock values, tactics, day stats, BlackJackCopId) come back with constructor values
 * after a load or copy. The expected sequence is InitializeNewDay, StartTheDay, repeated
 * UpdateDay, EndTheDay, then ConcludeTheDay, each forwarding to the sub-managers. Days 0 and 39
 * skip most of that forwarding. OnDeserialization must run on a deserialized copy before use.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

[Serializable]
public class GameState
{
    static XmlSerializer serializer = new XmlSerializer(typeof(GameState));

    public GameState()
    {
        Jack = new Jack();
        Inventory = new Inventory();
        Loot = new List<string>();
        Employees = new EmployeeCollection();
        Sniper = new Sniper();
        Crimes = new CrimesManager();
        SideQuests = new SideQuestManager();
        Investigations = new InvestigationCollection();
        Gangs = new GangCollection();
        Backlog = new Backlog();
        InYourFaceMissions = new InYourFaceManager();
        Tactics = new TacticsState();
        DayStats = new DayStats();
        Merchants = new MerchantManager();
        Assaults = new AssaultManager();
        Friends = new FriendManager();
        Stats = new GameStats();

        // Day -1 marks a state that was never started, and InitializeNewDay treats it as a new
        // game.
        Day = -1;
    }

    public int Day { get; set; }
    [XmlIgnore]
    public bool DayStarted { get; private set; }
    [XmlIgnore]
    public bool DayEnded { get; private set; }

    /// <summary>
    /// Date is the starting date plus Day days, and DateToLoad is the day after it.
    /// </summary>
    public DateTime Date { get { return GameParametersDatabase.Instance.StartingDate.AddDays(Day); } }
    public DateTime DateToLoad { get { return GameParametersDatabase.Instance.StartingDate.AddDays(Day + 1); } }
    /// <summary>
    /// Days 1, 2, 8, 9 and so on count as weekends, but day 0 does not. -1 % 7 is -1 in C#, so an
    /// unstarted state is never a weekend.
    /// </summary>
    public bool IsWeekends { get { return Day % 7 == 1 || Day % 7 == 2; } }
    /// <summary>
    /// A seven-day window: with CompetitionStartDay 14 it covers days 14 to 20.
    /// </summary>
    public bool IsCompetitionDays { get { return Day >= GameParametersDatabase.Instance.CompetitionStartDay && Day < GameParametersDatabase.Instance.CompetitionStartDay + 7; } }
    public bool IsPayday { get { return Day % 7 == GameParametersDatabase.Instance.PayDay; } }

    [XmlIgnore]
    public float DayStartHour { get; private set; }
    [XmlIgnore]
    public float DayLengthInHours { get; private set; }
    [XmlIgnore]
    public float ActualDayLengthInSeconds { get; private set; }
    [XmlIgnore]
    public float HoursPassed { get; private set; }

    /// <summary>
    /// Hours are added to a default DateTime at midnight, so Hour wraps: a start at 20 plus 5 hours
    /// passed gives 01:00.
    /// </summary>
    public DateTime TimeOfDay
    {
        get
        {
            DateTime timeOfDay = new DateTime();;
            return timeOfDay.AddHours(DayStartHour + HoursPassed);
        }
    }

    public bool IsDay
    {
        get
        {
            // Compares the whole hour only, so a wrapped hour such as 01:00 below DayStartHour
            // counts as not day.
            return TimeOfDay.Hour >= DayStartHour && TimeOfDay.Hour < GameParametersDatabase.Instance.NightStartHour;
        }
    }

    public bool IsGettingDark
    {
        get
        {
            // True from two hours before NightStartHour (18:00 when night starts at 20) and for
            // any hour that wrapped below DayStartHour.
            return TimeOfDay.Hour < DayStartHour || TimeOfDay.Hour >= GameParametersDatabase.Instance.NightStartHour - 2;
        }
    }

    public bool IsSnowing
    {
        get
        {
            return Day >= GameParametersDatabase.Instance.SnowStartingDay;
        }
    }

    /// <summary>
    /// UpdateDay clamps HoursPassed to DayLengthInHours, so this becomes true exactly when the
    /// clock reaches the end.
    /// </summary>
    public bool ShiftFinished { get { return HoursPassed >= DayLengthInHours; } }

    #region Properties

    public Jack Jack { get; set; }
    public Inventory Inventory { get; set; }

    public List<string> Loot { get; set; }

    public MerchantManager Merchants { get; set; }

    public FriendManager Friends { get; set; }

    public EmployeeCollection Employees { get; set; }

    public Sniper Sniper { get; set; }

    public CrimesManager Crimes { get; set; }

    public SideQuestManager SideQuests { get; set; }

    public InvestigationCollection Investigations { get; set; }

    public InYourFaceManager InYourFaceMissions { get; set; }

    public GangCollection Gangs { get; set; }

    public AssaultManager Assaults { get; set; }

    public Backlog Backlog { get; set; }

    public GameStats Stats { get; set; }
    #endregion

    [XmlIgnore]
    public TacticsState Tactics { get; set; }

    [XmlIgnore]
    public DayStats DayStats { get; private set; }

    [XmlIgnore]
    public string BlackJackCopId { get; set; }

    /// <summary>
    /// These public fields are serialized, and their initial values apply when a file lacks them.
    /// </summary>
    public int BlackJackOfferDenied = 0;
    public int BlackJackOffersCount = 3;

    /// <summary>
    /// Lets the collections rebuild after XML loading. Investigations also receive this state.
    /// </summary>
    public void OnDeserialization()
    {
        Employees.OnDeserialization();
        Investigations.OnDeserialization(this);
        Gangs.OnDeserialization();
        Jack.OnDeserialization();
        InYourFaceMissions.OnDeserialization();
        Merchants.OnDeserialization();
        Assaults.OnDeserialization();
        Friends.OnDeserialization();
    }

    /// <summary>
    /// Resets the flags and clock. Day -1 or a cold open starts a new game at day 0; otherwise the
    /// day advances by one. An overrideDay other than -1 then replaces the day and orders every
    /// employee to work. For example, Day 5 with no override becomes 6, and a fresh state with
    /// override 12 is set up as a new game and then set to day 12.
    /// </summary>
    public void InitializeNewDay(bool coldOpen, int overrideDay)
    {
        DayEnded = false;
        DayStarted = false;
        HoursPassed = 0;

        if (Day ==  -1 || coldOpen)
        {
            InitilizeNewGame(coldOpen);
        }
        else
        {
            Day += 1;
        }

        if (overrideDay != -1)
        {
            Day = overrideDay;
            for (int i = 0; i < Employees.Employees.Count; ++i)
            {
                Employees.Employees[i].IsOrderedToWork = true;
            }
        }

        // Day-time parameters depend on the final day number, so they must follow the override.
        SetDayTimeParams();
        Jack.InitializeNewDay();
        Employees.InitializeNewDay();

        // Day 0 skips all of these. Day 39 still resets the sniper and friends but skips
        // in-your-face missions and side quests.
        if (Day != 0)
        {
            if (Day != 39)
                InYourFaceMissions.InitializeNewDay();
            Sniper.GoBackInstantly();
            Sniper.Energy = Sniper.MaxEnergy;
            if (Day != 39)
                SideQuests.InitializeNewDay();
            Friends.InitializeNewDay();
        }
    }

    /// <summary>
    /// Day 0 uses fixed values. Other days are checked in order, so a day below FullDayStartingDay
    /// takes the first short-day set even if it is 19, 30, 37, 38 or 39.
    /// </summary>
    void SetDayTimeParams()
    {
        if (Day == 0)
        {
            DayStartHour = 20;
            DayLengthInHours = 10;
            ActualDayLengthInSeconds = 1000000;
        }
        else
        {
            if (Day < GameParametersDatabase.Instance.FullDayStartingDay)
            {
                DayStartHour = GameParametersDatabase.Instance.ShortDayStartHour;
                DayLengthInHours = GameParametersDatabase.Instance.ShortDayLengthInHours;
                ActualDayLengthInSeconds = GameParametersDatabase.Instance.ShortDayActualLengthInSeconds;
            }
            else if (Day == 19 || Day == 30)
            {
                DayStartHour = GameParametersDatabase.Instance.ShortDay2StartHour;
                DayLengthInHours = GameParametersDatabase.Instance.ShortDay2LengthInHours;
                ActualDayLengthInSeconds = GameParametersDatabase.Instance.ShortDay2ActualLengthInSeconds;
            }
            else if (Day == 37 || Day == 38)
            {
                DayStartHour = GameParametersDatabase.Instance.ShortDay3StartHour;
                DayLengthInHours = GameParametersDatabase.Instance.ShortDay3LengthInHours;
                ActualDayLengthInSeconds = GameParametersDatabase.Instance.ShortDay3ActualLengthInSeconds;
            }
            else if (Day == 39)
            {
                DayStartHour = GameParametersDatabase.Instance.ShortDay4StartHour;
                DayLengthInHours = GameParametersDatabase.Instance.ShortDay4LengthInHours;
                ActualDayLengthInSeconds = GameParametersDatabase.Instance.ShortDay4ActualLengthInSeconds;
            }
            else
            {
                DayStartHour = GameParametersDatabase.Instance.FullDayStartHour;
                DayLengthInHours = GameParametersDatabase.Instance.FullDayLengthInHours;
                ActualDayLengthInSeconds = GameParametersDatabase.Instance.FullDayActualLengthInSeconds;
            }
        }
    }

    public void StartTheDay()
    {
        DayStarted = true;
        Jack.StartTheDay();
        Employees.StartTheDay();

        if (Day != 0 && Day != 39)
        {
            Investigations.StartTheDay();
            InYourFaceMissions.StartTheDay();
            Assaults.StartTheDay();
            SideQuests.StartTheDay();
            Gangs.StartTheDay();
            Merchants.StartTheDay();
        }
    }

    /// <summary>
    /// The clock advances DayLengthInHours game hours over ActualDayLengthInSeconds real seconds.
    /// For example, 8 hours over 480 s with a 0.5 s step adds about 0.0083 hours. Investigations
    /// and missions receive the raw delta in seconds.
    /// </summary>
    public void UpdateDay(float deltaTime)
    {
        HoursPassed = HoursPassed + deltaTime / ActualDayLengthInSeconds * DayLengthInHours;
        HoursPassed = Mathf.Clamp(HoursPassed, 0, DayLengthInHours);

        if (Day != 0 && Day != 39)
        {
            Investigations.UpdateDay(deltaTime);
            InYourFaceMissions.UpdateTheDay(deltaTime);
        }
    }

    /// <summary>
    /// Ends the live shift. ConcludeTheDay is separate; GameManager.SaveGame runs it just before
    /// the snapshot is appended to the save.
    /// </summary>
    public void EndTheDay()
    {
        DayEnded = true;
        DayStarted = false;

        Employees.EndTheDay();
        if (Day != 0 && Day != 39)
        {
            InYourFaceMissions.EndTheDay();
            Investigations.EndTheDay();
        }
    }

    public void ConcludeTheDay()
    {
        Employees.ConcludeTheDay();
        if (Day != 0 && Day != 39)
        {
            InYourFaceMissions.ConcludeTheDay();
            Assaults.ConcludeTheDay();
            Merchants.ConcludeTheDay();
        }
    }

    /// <summary>
    /// When a BlackJackCopId is set and that employee exists and is available, the BlackJack level
    /// loads. Otherwise the id is cleared and the shift end loads.
    /// </summary>
    public void LoadNextEndTheDayLevel()
    {
        if (BlackJackCopId != null)
        {
            var agent = Employees[BlackJackCopId];
            if (agent != null && agent.IsAvailable)
                GameLevelManager.LoadLevel("BlackJack", false, null);
            else
            {
                BlackJackCopId = null;
                LoadShiftEnd();
            }
        }
        else
        {
            LoadShiftEnd();
        }
    }

    private void LoadShiftEnd()
    {
        // GameManager.EndTheDay is passed as the callback to LoadLevel rather than being called
        // directly here.
        GameLevelManager.LoadLevel("ShiftEnd", false, () =>
        {
            GameManager.EndTheDay();
        });
    }

    /// <summary>
    /// Deep copy through an in-memory XML round trip. XmlIgnore members get constructor values and
    /// OnDeserialization is not run here; GameManager.LoadGame calls it after copying.
    /// </summary>
    public GameState GetDeepCopy()
    {
        using (var memoryStream = new MemoryStream())
        {
            using (var writeStream = new StreamWriter(memoryStream, Encoding.Unicode))
            {
                serializer.Serialize(writeStream, this);
                memoryStream.Position = 0;

                using (var readStream = new StreamReader(memoryStream, Encoding.Unicode))
                {
                    return (GameState)serializer.Deserialize(readStream);
                }
            }
        }
    }

    /// <summary>
    /// Employees are set up and day-initialized here, and InitializeNewDay initializes their day
    /// again afterwards.
    /// </summary>
    void InitilizeNewGame(bool coldOpen)
    {
        Day = 0;

        Employees.InitializeNewGame(coldOpen);
        Employees.InitializeNewDay();

        for (int i = 0; i < 10; ++i)
        {
            // Random.Range with ints excludes the upper bound, so each of the ten items is a
            // TacticsItems value from 1 to 6, added to whatever Items already holds.
            Inventory.Items.Add((TacticsItems)UnityEngine.Random.Range(1, 7));
        }

        Jack.Tabs = GameParametersDatabase.Instance.InitialTabs;
        Jack.KillingPatientsAvailable = false;
        Jack.Money = GameParametersDatabase.Instance.InitialMoneyInBank;
        Jack.Salary = GameParametersDatabase.Instance.InitialSalary;

        Merchants.Initialize();
        Friends.Initialize();
    }
}
