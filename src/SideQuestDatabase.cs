/*
 * Stores side quests and the results they can end with. Each SideQuestData row is parsed from
 * JSON, and an id starting with "P" marks a platinum quest. Normal quests are offered on their
 * exact day, while platinum ones are returned from their day onward. Up to five success results
 * and one fail result are read per quest by the shared SideQuestResult reader, using numbered or
 * "fail" key suffixes. Static helpers build sprite and localization keys from a quest id, and an
 * extension splits a required characteristic into the cop characteristic and a level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class SideQuestDatabase : BaseDatabase<SideQuestDatabase, SideQuestData>
{
    const string AssetName = "SideQuestDatabase";
    const string MenuName = "This is the Police/Data/Side-Quest Database...";

    private static SideQuestDatabase instance;

    public static SideQuestDatabase Instance
    {
        get
        {
            if (instance == null) instance = DataAssetManager.LoadOrCreateDataAsset<SideQuestDatabase>(AssetName);
            return instance;
        }
    }

    public List<SideQuestData> GetNormalQuestsForDay(int day)
    {
        List<SideQuestData> datas = new List<SideQuestData>();

        foreach(var data in Items)
        {
            if (!data.IsPlatinum && data.Day == day)
            {
                datas.Add(data);
            }
        }

        return datas;
    }

    public List<SideQuestData> GetPlatinumQuestsTillThisDay(int day)
    {
        List<SideQuestData> datas = new List<SideQuestData>();

        foreach (var data in Items)
        {
            // A platinum quest with Day 0 is never returned. Otherwise a quest for day 3 appears
            // for day 3 and every later day.
            if (data.IsPlatinum && data.Day != 0 && data.Day <= day)
            {
                datas.Add(data);
            }
        }

        return datas;
    }

    public static string GetMainImagePath(string id)
    {
        // The main image is stored under the bare quest id, while the portrait adds "_PORTRAIT".
        return id;
    }

    public static Sprite GetMainImage(string id)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.SideQuests, GetMainImagePath(id));
    }

    public static string GetPortraitPath(string id)
    {
        return id + "_PORTRAIT";
    }

    public static Sprite GetPortrait(string id)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.SideQuests, GetPortraitPath(id));
    }

    public static string GetSenderName(string id)
    {
        // MerchantDatabase.GetName reads merchant names through this same key, the id plus
        // "_NAME".
        return TextDatabase.Localize(id + "_NAME", true);
    }
}

[Serializable]
public class SideQuestData : BaseData
{
    public bool IsPlatinum;
    public string LocationId;
    public int Day;
    public float Time;
    public float Duration;
    public int NumCops;
    public SideQuestCharacteristics Characteristics;
    public bool AllShouldHaveCharacteristics;
    public TacticsItems Item;
    public bool AllShouldHaveItem;
    public int Money;
    public List<string> Loot = new List<string>();

    public List<SideQuestResult> SuccessResults = new List<SideQuestResult>();
    public SideQuestResult FailResult = new SideQuestResult();

    protected override void LoadFromJson(LitJson.JsonData data)
    {
        // Any id beginning with "P" counts as platinum, and that decides which of the two day
        // queries returns the quest.
        IsPlatinum = Id.StartsWith("P");

        TryGetCleanedUpId(data, "location", out LocationId);
        data.TryGetValue("day", out Day);
        TryParseTime(data, "time", out Time);
        data.TryGetValue("duration", out Duration);
        data.TryGetValue("num_cops", out NumCops);
        TryParseEnum(data, "characteristics", out Characteristics);
        string who;
        // Only the exact string "AllCops" sets the flag; any other value or a missing key leaves
        // it false.
        if (data.TryGetValue("characteristics_who", out who))
        {
            if (who == "AllCops")
            {
                AllShouldHaveCharacteristics = true;
            }
        }
        TryParseEnum(data, "item", out Item);
        // Same rule as characteristics_who, reusing the who variable: only "AllCops" turns the
        // flag on.
        if (data.TryGetValue("item_who", out who))
        {
            if (who == "AllCops")
            {
                AllShouldHaveItem = true;
            }
        }
        data.TryGetMoney("money", out Money);

        // Reads loot1 to loot3 and keeps only the keys that are present, so Loot holds 0 to 3 ids.
        for (int i = 1; i <= 3; i++)
        {
            string lootId;
            if (data.TryGetValue("loot" + i, out lootId))
            {
                Loot.Add(lootId);
            }
        }

        for(int i=1; i<=5; i++)
        {
            SideQuestResult result = new SideQuestResult();
            result.LoadFromJson(data, i.ToString());
            // CheckEmpty runs first on every slot, so HasText is set even on results that are
            // dropped. The first slot is always kept, so the list is never empty. Later empty
            // slots are dropped, so list positions can differ from result numbers: with only
            // result 3 filled, the list is [result 1, result 3].
            if (!result.CheckEmpty(Id, i) || SuccessResults.Count == 0)
            {
                SuccessResults.Add(result);
            }
        }

        // Uses the same reader with the "fail" suffix, reading keys such as condition_fail and
        // energy_fail.
        FailResult.LoadFromJson(data, "fail");
    }
}

[Serializable]
public class SideQuestResult
{
    public SideQuestConditions Condition;
    public int Professionalism;
    public int Happiness;
    public int Energy;
    public bool Drunk;
    public bool UnavailableThisDay;
    public int NumCopsLeave;
    /// <summary>
    /// Set only by CheckEmpty, never cleared, and it counts toward IsEmpty like the stat fields.
    /// </summary>
    public bool HasText;

    public bool IsEmpty
    {
        get
        {
            // Empty means no localized text and every field at its default, including Condition
            // equal to the enum value 0.
            return !HasText && Condition == 0 && 
                   Professionalism == 0 && Happiness == 0 && Energy == 0 && !Drunk && !UnavailableThisDay &&
                   NumCopsLeave == 0;
        }
    }

    public bool CheckEmpty(string id, int index)
    {
        // Looks up the key id + "_RESULT" + index, such as "Q1_RESULT2", so a result that has only
        // text still counts as non-empty.
        if (TextDatabase.HasLocalization(id + "_RESULT" + index)) HasText = true;
        return IsEmpty;
    }

    public void LoadFromJson(LitJson.JsonData data, string postfix)
    {
        string conditionStr;
        // The condition is parsed only when its key exists. Every other field is read from its
        // name plus "_" plus the postfix, for example happiness_2.
        if (data.TryGetValue("condition_" + postfix, out conditionStr))
        {
            EnumExtension.TryParse(conditionStr, out Condition);
        }
        data.TryGetValue("professionalism_" + postfix, out Professionalism);
        data.TryGetValue("happiness_" + postfix, out Happiness);
        data.TryGetValue("energy_" + postfix, out Energy);
        data.TryGetValue("drunk_" + postfix, out Drunk);
        data.TryGetValue("unavailable_" + postfix, out UnavailableThisDay);
        data.TryGetValue("leave_" + postfix, out NumCopsLeave);
    }
}

public static class SideQuestCharacteristicsExtensions
{
    public static Characteristics GetCopCharacteristic(this SideQuestCharacteristics c, out int level)
    {
        // Each of the six characteristics comes in levels 1 to 3, so Speed2 gives Speed with level
        // 2. None gives level -1, and any other value throws.
        switch (c)
        {
            case SideQuestCharacteristics.None:
                level = -1;
                return global::Characteristics.None;
            case SideQuestCharacteristics.Strength1:
                level = 1;
                return global::Characteristics.Strength;
            case SideQuestCharacteristics.Strength2:
                level = 2;
                return global::Characteristics.Strength;
            case SideQuestCharacteristics.Strength3:
                level = 3;
                return global::Characteristics.Strength;
            case SideQuestCharacteristics.Intelligence1:
                level = 1;
                return global::Characteristics.Intelligence;
            case SideQuestCharacteristics.Intelligence2:
                level = 2;
                return global::Characteristics.Intelligence;
            case SideQuestCharacteristics.Intelligence3:
                level = 3;
                return global::Characteristics.Intelligence;
            case SideQuestCharacteristics.Speed1:
                level = 1;
                return global::Characteristics.Speed;
            case SideQuestCharacteristics.Speed2:
                level = 2;
                return global::Characteristics.Speed;
            case SideQuestCharacteristics.Speed3:
                level = 3;
                return global::Characteristics.Speed;
            case SideQuestCharacteristics.Stealth1:
                level = 1;
                return global::Characteristics.Stealth;
            case SideQuestCharacteristics.Stealth2:
                level = 2;
                return global::Characteristics.Stealth;
            case SideQuestCharacteristics.Stealth3:
                level = 3;
                return global::Characteristics.Stealth;
            case SideQuestCharacteristics.Shooting1:
                level = 1;
                return global::Characteristics.Shooting;
            case SideQuestCharacteristics.Shooting2:
                level = 2;
                return global::Characteristics.Shooting;
            case SideQuestCharacteristics.Shooting3:
                level = 3;
                return global::Characteristics.Shooting;
            case SideQuestCharacteristics.Negotiation1:
                level = 1;
                return global::Characteristics.Negotiation;
            case SideQuestCharacteristics.Negotiation2:
                level = 2;
                return global::Characteristics.Negotiation;
            case SideQuestCharacteristics.Negotiation3:
                level = 3;
                return global::Characteristics.Negotiation;
            default:
                throw new Exception("Can't match side quest characteristic" + c);
        }
    }
}
