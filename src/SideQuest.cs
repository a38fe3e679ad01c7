/*
 * Base for side quests. The constructor copies id, location, duration, time and sender name from
 * SideQuestData. On arrival, CalculateTheResult spends one energy per living officer and checks
 * the data's characteristic and item needs plus the overridable MetSpecialRequirements. It then
 * picks a success or fail SideQuestResult and its text, sends NumCopsLeave random officers away,
 * and applies drink, energy, professionalism, happiness and stay-home effects to the rest.
 * Per-officer before and after values go into Changes through EmployeeChange.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SideQuest : TimedAssignment
{
    private SideQuestData data = null;

    /// <summary>
    /// Set only by CalculateTheResult, so it is false until that runs.
    /// </summary>
    private bool isSuccessfull = false;

    public SideQuest(SideQuestData data)
    {
        this.data = data;

        Id = data.Id;
        Location = new Location(LocationDatabase.Instance[data.LocationId]);
        RemainingTime = data.Duration;
        Time = GameUtilities.DataTimeToGameTime(data.Time);
        Name = SideQuestDatabase.GetSenderName(Id);

        Changes = new Dictionary<string, EmployeeChange>();
        LeavingEmployees = new List<Employee>();
        Items = new List<TacticsItems>();
    }

    #region Getters
    public override string Title { get { return Name + ": " + Location.Name; } }
    public override string Description { get { return TextDatabase.Localize(data.Id + "_TEXT"); } }
    public Sprite Portrait { get { return SideQuestDatabase.GetPortrait(data.Id); } }
    public override Sprite Image { get { return SideQuestDatabase.GetMainImage(data.Id); } }
    public string Name { get; protected set; }
    public bool IsPlatinum{ get { return data.IsPlatinum; } }
    public bool IsSilver { get; protected set; }
    public int NumCops { get { return data.NumCops; } }
    public int Money { get { return data.Money; } }
    public virtual List<string> Loot { get { return data.Loot; } }
    public virtual List<TacticsItems> Items { get; private set; }
    public bool IsSuccessfull { get { return isSuccessfull; } }
    public string ResultText { get; private set; }
    /// <summary>
    /// Platinum is checked first, so a quest that is both platinum and silver gets the platinum
    /// type.
    /// </summary>
    public MessageItemTypes MessageType
    {
        get
        {
            if (IsPlatinum)
            {
                return MessageItemTypes.PlatinumSideQuest;
            }
            else if(IsSilver)
            {
                return MessageItemTypes.SilverSideQuest;
            }
            else
            {
                return MessageItemTypes.SideQuest;
            }
        }
    }

    public string MoneyMessage
    {
        get
        {
            string message = TextDatabase.Localize(Id + "_MONEY");
            // Falls back to the shared SideQuestMoneyMessage when the quest's own key localises to
            // null or empty.
            if (string.IsNullOrEmpty(message))
            {
                message = TextDatabase.Localize("SideQuestMoneyMessage");
            }
            return message;
        }
    }

    protected SideQuestData Data { get { return data; } }
    #endregion
    public virtual bool ShouldReceiveReward()
    {
        return isSuccessfull;
	}

    public Dictionary<string, EmployeeChange> Changes { get; private set; }
    public List<Employee> LeavingEmployees { get; private set; }

    //Visual
    public override Color Color
    {
        get
        {
            if (IsSilver)
                return GameParametersDatabase.Instance.SilverSideQuestColor;
            else
                return GameParametersDatabase.Instance.SideQuestColor;
        }
    }

    public override Color TextColor
    {
        get
        {
            return Color.white;
        }
    }

    public override void SendOfficers(List<Resource> resources)
    {
        base.SendOfficers(resources);
    }

    public void ResultsShown()
    {
    }

    /// <summary>
    /// Side quest officers are never killed on the road.
    /// </summary>
    protected override bool CanDieOnTheRoad(Resource resource)
    {
        return false;
    }

    /// <summary>
    /// With no employees in the sorted list, the quest finishes at once with CallFailedWithNoCops
    /// set and this returns false; otherwise it returns true.
    /// </summary>
    protected override bool CheckConsistencyBeforeOfficersArrived()
    {
        bool result = true;
        List<Employee> sortedEmployees = GetSortedEmployeeList(true);

        if (sortedEmployees.Count == 0)
        {
            FinishCallImmediately();
            result = false;
        }

        return result;
    }

    /// <summary>
    /// FinishCall runs before the result is worked out; the report window opens only through the
    /// message added here.
    /// </summary>
    protected override void OnOfficersArrived()
    {
        FinishCall();
        CalculateTheResult();

        MessageList.Instance.AddNewMessage(this.Location.Name, Name, MessageType, () =>
        {
            BaseWindowSingleton<SideQuestReportWindow>.Instance.Show(this);
        });
    }

    protected void CalculateTheResult()
    {
        // Every check below uses this list, and officers picked to leave are removed from it, so
        // the later effects reach only those who stay.
        List<Employee> cops = GetSortedEmployeeList(true);

        bool metCharacteristics = true;
        bool metItemReguirement = true;
        foreach (var cop in cops)
        {
            // Dead officers spend no energy but still count in the characteristic and item checks.
            if (!cop.IsDead)
            {
                cop.ConsumeEnergy(1, false);
            }
        }

        //Check chars
        int expectedLevel;
        // Gives the required stat and, through the out parameter, the level it must reach.
        Characteristics characteristic = data.Characteristics.GetCopCharacteristic(out expectedLevel);

        // None means there is no stat requirement, so the check stays true.
        if (characteristic != Characteristics.None)
        {
            // Example: level 3 required with stats 2 and 4: All gives false, Any gives true. On an
            // empty list, All is true and Any is false.
            if (data.AllShouldHaveCharacteristics)
            {
                metCharacteristics = cops.All(cop => cop.Stats[characteristic] >= expectedLevel);
               
            }
            else
            {
                metCharacteristics = cops.Any(cop => cop.Stats[characteristic] >= expectedLevel);
            }
        }

        // Items follow the same rule: with AllShouldHaveItem every cop must carry data.Item,
        // otherwise one is enough.
        if(data.Item != TacticsItems.None)
        {
            if(data.AllShouldHaveItem)
            {
                metItemReguirement = cops.All(cop => cop.Items.Contains(data.Item));
            }
            else
            {
                metItemReguirement = cops.Any(cop => cop.Items.Contains(data.Item));
            }
        }

        SideQuestResult result = null;
        // Because && short-circuits, MetSpecialRequirements runs only when both standard checks
        // pass.
        if (metCharacteristics&&metItemReguirement && MetSpecialRequirements())
        {
            int resultNum;
            result = GetSuccessResult(cops, data.SuccessResults, out resultNum);
            isSuccessfull = true;

            ResultText = GetResultText(isSuccessfull, cops, resultNum);
        }
        else
        {
            result = GetFailResult(cops);
            isSuccessfull = false;

            // The fail text is built with resultNum left at its default of -1.
            ResultText = GetResultText(isSuccessfull, cops);
        }

        // Removes up to NumCopsLeave random cops and stops early if the list empties. Example:
        // NumCopsLeave 3 with two cops sends both away.
        for (int i = result.NumCopsLeave; cops.Count > 0 && i > 0; i--)
        {
            Employee cop = cops[UnityEngine.Random.Range(0, cops.Count)];
            cops.Remove(cop); 
            LeavingEmployees.Add(cop);
            GameManager.State.Employees.LeaveForce(cop);
        }

        // The multiplier is computed once from the cops who remain, and only when professionalism
        // changes. Example: professionalism -2 with multiplier 3 gives -6 per cop.
        int professionalMultiplier = 1;
        if (result.Professionalism != 0)
        {
            professionalMultiplier = ProfessionalismChange.GetProfessionalismMultiplier(cops, IsSuccessfull);
        }

        for (int i = 0; i < cops.Count; i++)
        {
            Employee cop = cops[i];
            if (result.Drunk)
            {
                AddDrunk(cop);
            }

            if (result.Energy != 0)
            {
                AddEnergy(cop, result.Energy);
            }

            int pChange = result.Professionalism * professionalMultiplier;

            if (result.Professionalism != 0)
            {
                AddProfessionalism(cop, pChange);
            }

            // Happiness is changed for every remaining cop, even by zero, and is not recorded in
            // Changes.
            cop.Stats.ChangeHappiness(result.Happiness);
        }

        if (result.UnavailableThisDay)
        {
            foreach (Employee cop in cops)
            {
                cop.Stay();
            }
        }
    }

    private void AddDrunk(Employee cop)
    {
        EmployeeChange change = GetChangeObject(cop);
        change.ApplyDrunk();
    }

    private void AddProfessionalism(Employee cop, int pChange)
    {
        EmployeeChange change = GetChangeObject(cop);
        change.ApplyProfessionalityChange(pChange);
    }

    private void AddEnergy(Employee cop, int eChange)
    {
        EmployeeChange change = GetChangeObject(cop);
        change.ApplyEnergyChange(eChange);
    }

    /// <summary>
    /// Keeps one EmployeeChange per cop id, created on first use, so the drink, energy and
    /// professionalism changes on one cop share a record holding the original values.
    /// </summary>
    private EmployeeChange GetChangeObject(Employee cop)
    {
        EmployeeChange change = null;
        if (!Changes.TryGetValue(cop.Id, out change))
        {
            Changes[cop.Id] = change = new EmployeeChange(cop);
        }

        return change;
    }

    /// <summary>
    /// Walks the results in order and returns the first whose condition matches any cop's gender,
    /// age or body, counting resultNum from 1 alongside. If nothing matches, result 1 is returned.
    /// Example: conditions Woman then Fat with one fat man: the first fails, the second matches,
    /// and resultNum is 2.
    /// </summary>
    protected virtual SideQuestResult GetSuccessResult(List<Employee> cops, List<SideQuestResult> results, out int resultNum)
    {
        resultNum = 1;

        foreach (SideQuestResult result in results)
        {
            foreach (Employee cop in cops)
            {
                if ((cop.Gender == GenderTypes.Male && result.Condition == SideQuestConditions.Man) ||
                   (cop.Gender == GenderTypes.Female && result.Condition == SideQuestConditions.Woman) ||
                   (cop.Age == AgeGroups.Young && result.Condition == SideQuestConditions.Young) ||
                   (cop.Age == AgeGroups.Old && result.Condition == SideQuestConditions.Old) ||
                   (cop.Body == BodyTypes.Skinny && result.Condition == SideQuestConditions.Skinny) ||
                   (cop.Body == BodyTypes.Average && result.Condition == SideQuestConditions.Average) ||
                   (cop.Body == BodyTypes.Fat && result.Condition == SideQuestConditions.Fat))
                {
                    return result;
                }
            }

            resultNum++;
        }

        resultNum = 1;
        return results[0];
    }

    /// <summary>
    /// An empty FailResult makes the last success entry serve as the failure outcome.
    /// </summary>
    protected virtual SideQuestResult GetFailResult(List<Employee> cops)
    {
        if (data.FailResult.IsEmpty)
        {
            return data.SuccessResults[data.SuccessResults.Count - 1];
        }

        return data.FailResult;
    }

    protected virtual string GetResultText(bool success, List<Employee> cops, int resultNum = -1)
    {
        string message = null;
        if (success)
        {

            message = TextDatabase.Localize(Id + "_RESULT" + resultNum);
        }
        else if (data.FailResult.IsEmpty)
        {
            // With no separate fail result, the key uses the last success number, matching
            // GetFailResult; three success results give _RESULT3.
            message = TextDatabase.Localize(Id + "_RESULT" + data.SuccessResults.Count);
        }
        else
        {
            message = TextDatabase.Localize(Id + "_RESULTFAIL");
        }

        // A {0} placeholder is filled with the first cop's name in bold, which needs at least one
        // cop in the list.
        if (message.Contains("{0}"))
        {
            message = string.Format(message, "<b>" + cops[0].FullName + "</b>");
        }
        
        return message;
    }

    protected virtual bool MetSpecialRequirements()
    {
        return true;
    }

    /// <summary>
    /// Skips dead and fired cops and returns a new list.
    /// </summary>
    public List<Employee> GetCurrentShiftCops()
    {
        List<Employee> copsOnRoad = new List<Employee>();
        foreach (Employee cop in GameManager.State.Employees.CurrentShift)
        {
            if (cop.IsDead || cop.IsFired) continue;

            copsOnRoad.Add(cop);
        }

        return copsOnRoad;
    }

    protected virtual void FinishCallImmediately()
    {
        CallFailedWithNoCops = true;
        FinishCall();
    }

    /// <summary>
    /// Holds one officer's energy and professionalism before and after this quest's changes, and
    /// whether the quest made them drunk.
    /// </summary>
    public class EmployeeChange
    {
        public Employee Cop;
        public int OriginalEnergy;
        public int NewEnergy;
        public int OriginalP;
        public int PChange;
        public bool GotDrunk;

        public EmployeeChange(Employee cop)
        {
            Cop = cop;
            OriginalEnergy = NewEnergy = cop.Stats.Energy;
            OriginalP = cop.Stats.Professionalism;
        }

        /// <summary>
        /// An officer who is already drunk is left alone with GotDrunk false; GotDrunk is set only
        /// if MakeDrunk leaves them drunk.
        /// </summary>
        public void ApplyDrunk()
        {
            if (Cop.Stats.IsDrunk)
                return;

            Cop.Stats.MakeDrunk();

            if (Cop.Stats.IsDrunk)
            {
                GotDrunk = true;
            }
        }

        /// <summary>
        /// NewEnergy is read back from Stats after the addition, not computed from the change.
        /// </summary>
        public void ApplyEnergyChange(int change)
        {
            Cop.Stats.Energy += change;
            NewEnergy = Cop.Stats.Energy;
        }

        public void ApplyProfessionalityChange(int change)
        {
            //Prevent negative values
            change = Mathf.Clamp(change, GameParametersDatabase.Instance.MinProfessionalism - Cop.Stats.Professionalism, int.MaxValue);
            // The lower bound is MinProfessionalism minus the current value. Example: minimum 0,
            // current 5 and change -8 clamp to -5, so the stat ends at the minimum. PChange keeps
            // the clamped amount.
            PChange = change;

            // A change of zero goes to LoseProfessionalism as 0.
            if (change > 0)
            {
                Cop.Stats.GainProfessionalism(change, true);
            }
            else
            {
                Cop.Stats.LoseProfessionalism(-change);
            }
        }
    }
}
