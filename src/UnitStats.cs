/*
 * Holds one employee's stats: professionalism with its record high and level-up points, six
 * characteristics, happiness that decides loyalty, energy, laziness and alcoholism state. The
 * EmployeeData link is not serialized, so OnDeserialization must supply it before IsLoyal,
 * HappinessThreshold, GetChanceOfStayingHome or any happiness change is used. Happiness 0 and 11
 * are permanent disloyal and happy states that ChangeHappiness will not move. Crossing the loyalty
 * threshold either way raises a notice on the visible screen, or schedules one for later.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class UnitStats
{
    int happiness;
    int energy;

    /// <summary>
    /// Null until the data constructor or OnDeserialization sets it; the parameterless constructor
    /// leaves it unset.
    /// </summary>
    [NonSerialized]
    EmployeeData data;

    public UnitStats()
    {
    }

    public UnitStats(EmployeeData data)
    {
        this.data = data;

        Professionalism = data.Professionalism;
        HighestProfessionalism = Professionalism;
        Strength = data.Strength;
        Intelligence = data.Intelligence;
        Stealth = data.Stealth;
        Speed = data.Speed;
        Shooting = data.Shooting;
        Negotiation = data.Negotiation;
        IsAlcoholic = data.IsAlcoholic;
        // Alcoholism present at creation counts from today.
        if (IsAlcoholic)
            DayBecameAlcoholic = GameManager.State.Day;
        Happiness = data.Happiness;
        Laziness = data.Laziness;
        // Writes the field directly, skipping the Energy clamp, so the starting value is kept as
        // given.
        energy = data.Energy;
    }

    public int Professionalism { get; set; }
    public int LastLevelUpProfessionalism { get; set; }
    public int HighestProfessionalism { get; set; }
    public int LevelUpPoints { get; set; }

    public int Strength { get; set; }
    public int Intelligence { get; set; }
    public int Stealth { get; set; }
    public int Speed { get; set; }
    public int Shooting { get; set; }
    public int Negotiation { get; set; }

    [XmlIgnore]
    public bool IsDrunk { get; set; }

    public bool IsAlcoholic { get; set; }
    public int DayBecameAlcoholic { get; set;}
    public int DaysBeingAnAlcoholic
    {
        // For example, an employee who became alcoholic on day 4 gives 5 on day 9.
        get { return GameManager.State.Day - DayBecameAlcoholic; }
    }

    public bool CuredFromAlcoholism { get; set; }

    [XmlIgnore]
    public bool CopStinks { get; set; }

    public int Happiness
    {
        get { return happiness; }
        // 0 and 11 are the forever states; ChangeHappiness keeps every other value within 1..10.
        set { happiness = Mathf.Clamp(value, 0, 11); }
    }

    public bool IsLoyal
    {
        // Reads data, so it needs data to be set first.
        get { return Happiness >= data.HappinessThreshold; }
    }

    public int HappinessThreshold
    {
        get { return data.HappinessThreshold; }
    }

    public LazynessTypes Laziness { get; set; }

    public int Energy
    {
        get { return energy; }
        // The lower bound of 1 means energy never reaches zero through this setter.
        set { energy = Mathf.Clamp(value, 1, GameParametersDatabase.Instance.EmployeeMaxEnergy); }
    }

    public bool IsTired
    {
        get { return energy <= GameParametersDatabase.Instance.EmployeeTiredEnergyLevel; }
    }

    public int CharacteristicsSum
    {
        get { return Strength + Intelligence + Speed + Stealth + Shooting + Negotiation; }
    }

    [XmlIgnore]
    public bool CharacteristicsMaxedOut
    {
        get { return CharacteristicsSum == 18; }
    }

    /// <summary>
    /// Maps the enum to the matching property; any other value throws, both on get and on set.
    /// </summary>
    public int this[Characteristics c]
    {
        get
        {
            switch (c)
            {
                case Characteristics.Strength: return Strength;
                case Characteristics.Intelligence: return Intelligence;
                case Characteristics.Speed: return Speed;
                case Characteristics.Stealth: return Stealth;
                case Characteristics.Shooting: return Shooting;
                case Characteristics.Negotiation: return Negotiation;
            }

            throw new Exception("Invalid characteristic: " + c);
        }

        set
        {
            switch (c)
            {
                case Characteristics.Strength:
                    Strength = value;
                    break;

                case Characteristics.Intelligence:
                    Intelligence = value;
                    break;

                case Characteristics.Speed:
                    Speed = value;
                    break;

                case Characteristics.Stealth:
                    Stealth = value;
                    break;

                case Characteristics.Shooting:
                    Shooting = value;
                    break;

                case Characteristics.Negotiation:
                    Negotiation = value;
                    break;

                default:
                    throw new Exception("Invalid characteristic: " + c);
            }
        }
    }

    [XmlIgnore]
    public int Worth
    {
        get
        {
            var worth = Professionalism;
            // Each characteristic point weighs as much as one level-up step; for example,
            // professionalism 25, a sum of 10 and a step of 10 give 125.
            worth += CharacteristicsSum*GameParametersDatabase.Instance.LevelUpProfessionalism;
            return worth;
        }
    }

    public void ChangeHappiness(int change)
    {
        // Forever states are left alone; other results are clamped to 1..10 so they cannot reach
        // them, for example 2 - 5 gives 1.
        if (happiness == 0 || happiness == 11)
            return;

        var wasLoyal = IsLoyal;

        Happiness = Mathf.Clamp(happiness + change, 1, 10);

        CheckForLoyaltyChange(wasLoyal);
    }

    public void MakeHappyForever()
    {
        var wasLoyal = IsLoyal;

        Happiness = 11;

        CheckForLoyaltyChange(wasLoyal);
    }

    public void MakeDisloyalForever()
    {
        var wasLoyal = IsLoyal;

        Happiness = 0;

        CheckForLoyaltyChange(wasLoyal);
    }

    public float GetChanceOfStayingHome()
    {
        // Only cops who worked the previous day can stay home.
        if (!GameManager.State.Employees.PreviousDayCopIds.Contains(data.Id))
            return 0;

        // Returns a percent chance: Common stays home at 70 only at energy 1, Medium at energy 2
        // or less, and Lazy always.
        switch (Laziness)
        {
            case LazynessTypes.Common:
                return Energy == 1 ? 70 : 0;

            case LazynessTypes.Medium:
                return Energy <= 2 ? 70 : 0;

            case LazynessTypes.Lazy:
                return 100;
        }

        throw new Exception("Invalid laziness" + Laziness);
    }

    public int GetEffectiveCharacteristic(Characteristics c)
    {
        var value = this[c];

        // Drunkenness costs one point but never goes below zero: speed 2 becomes 1, and speed 0
        // stays 0.
        if (IsDrunk && value > 0)
            value -= 1;

        return value;
    }

    public void SetProfessionalism(int value)
    {
        Professionalism = value;
        // Also resets the record high, so after a lowering, regaining professionalism earns
        // level-up points again.
        HighestProfessionalism = Professionalism;
    }

    public void GainProfessionalism(int amount, bool getLevelUpPoints = true)
    {
        Professionalism += amount;

        var divideBy = GameParametersDatabase.Instance.LevelUpProfessionalism;
        // Points come only for new highs, one per step boundary crossed; with a step of 10, a high
        // of 18 and a new value of 31, points rise by 3 - 1 = 2.
        if (Professionalism > HighestProfessionalism)
        {
            if (getLevelUpPoints)
                LevelUpPoints += (Professionalism/divideBy) - (HighestProfessionalism/divideBy);

            // The high rises even when points are withheld, so those levels are not granted later.
            HighestProfessionalism = Professionalism;
        }
    }

    public void LoseProfessionalism(int amount)
    {
        // Never drops below MinProfessionalism: 12 minus 5 with a minimum of 10 ends at 10.
        // HighestProfessionalism is unchanged, so winning back lost ground earns no points.
        var to = Professionalism - amount;

        if (to < GameParametersDatabase.Instance.MinProfessionalism)
            to = GameParametersDatabase.Instance.MinProfessionalism;

        var dif = to - Professionalism;

        Professionalism += dif;
    }

    public void OnDeserialization(EmployeeData data)
    {
        this.data = data;
    }

    public void GetAlcoholicForComingToWorkTired()
    {
        // Only a tired employee who is not yet alcoholic rolls; the chance depends on energy 1, 2
        // or 3, and any other tired level gets 0.
        if (IsAlcoholic || !IsTired)
            return;

        float chance = 0f;
        if (Energy == 3)
            chance = GameParametersDatabase.Instance.Energy3AlcoholismChance;
        else if (Energy == 2)
            chance = GameParametersDatabase.Instance.Energy2AlcoholismChance;
        else if (Energy == 1)
            chance = GameParametersDatabase.Instance.Energy1AlcoholismChance;
        
        if (UnityEngine.Random.Range(0f, 100f) < chance)
            MakeAlcoholic();
    }

    public void MakeAlcoholic()
    {
        // A cured employee cannot become alcoholic again.
        if (IsAlcoholic || CuredFromAlcoholism)
            return;

        IsAlcoholic = true;
        // Becoming alcoholic also makes the employee drunk at once.
        IsDrunk = true;
        DayBecameAlcoholic = GameManager.State.Day;
    }

    public void MakeDrunk()
    {
        // Drunkenness does not require alcoholism, only that the employee is not cured.
        if (IsDrunk || CuredFromAlcoholism)
            return;

        IsDrunk = true;
    }

    public void CureAlcoholism()
    {
        // The cure is permanent: afterwards, MakeAlcoholic and MakeDrunk do nothing.
        CuredFromAlcoholism = true;
        IsAlcoholic = false;
        IsDrunk = false;
    }

    public void GetAlcoholicForCopDeath()
    {
        // A percent roll like the other triggers; MakeAlcoholic still skips anyone cured or
        // already alcoholic.
        if (UnityEngine.Random.Range(0f, 100f) < GameParametersDatabase.Instance.CopDeathAlcoholismChance)
            MakeAlcoholic();
    }

    public void GetAlcoholicForSuspectEscape()
    {
        if (UnityEngine.Random.Range(0f, 100f) < GameParametersDatabase.Instance.SuspectEscapeAlcoholismChance)
            MakeAlcoholic();
    }

    public void GetAlcoholicForCivilianDeath()
    {
        if (UnityEngine.Random.Range(0f, 100f) < GameParametersDatabase.Instance.CivilianDeathAlcoholismChance)
            MakeAlcoholic();
    }

    public void GetAlcoholicForInjury()
    {
        if (UnityEngine.Random.Range(0f, 100f) < GameParametersDatabase.Instance.InjuryAlcoholismChance)
            MakeAlcoholic();
    }

    void CheckForLoyaltyChange(bool wasLoyal)
    {
        // Only a flip in loyalty is reported.
        if (wasLoyal == IsLoyal)
            return;

        // Stops here when the id matches no current employee.
        var cop = GameManager.State.Employees[data.Id];
        if (cop == null)
            return;

        // A cop who turns disloyal is dropped from the active assault.
        if (!IsLoyal && cop.IsReservedForAssult)
            GameManager.State.Assaults.ActiveAssault.RemoveCop(cop);

        // The first visible screen among shift start, food selection and shift inventory takes the
        // notice; otherwise it is scheduled.
        if (ShiftStartScreen.IsVisible)
        {
            ShiftStartScreen.AddLoyaltyChangeMessage(cop);
            return;
        }

        if (FoodSelectionScreen.IsVisible)
        {
            FoodSelectionScreen.AddLoyaltyChangeMessage(cop);
            return;
        }

        if (ShiftInventoryScreen.IsVisible)
        {
            BaseWindowSingleton<CopLoyaltyChangedWindow>.Instance.Show(cop);
            return;
        }

        // The deferred check tests loyalty again, so nothing shows if the change was undone in the
        // meantime or the cop died or was fired.
        DayManager.ScheduleAction(0, () =>
			{
				if (!cop.IsDead && !cop.IsFired && cop.Stats.IsLoyal != wasLoyal)
					BaseWindowSingleton<CopLoyaltyChangedWindow>.Instance.Show(cop);
			});
    }
}
