/*
 * Holds radio tracks, each with a chance for each of days 1 to 39, and picks tracks for a day by
 * keeping those whose chance is above zero. The JSON gives some days singly and others as shared
 * ranges, which LoadFromJson spreads into the array. After processing, each track id is checked
 * against the music asset bundle, and a warning is logged when no file matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class RadioDatabase : BaseDatabase<RadioDatabase, RadioData>
{
    const string AssetName = "RadioDatabase";
    const string MenuName = "This is the Police/Data/Radio Database...";

    private static RadioDatabase instance;

    public static RadioDatabase Instance
    {
        get
        {
            if (instance == null) instance = DataAssetManager.LoadOrCreateDataAsset<RadioDatabase>(AssetName);
            return instance;
        }
    }


    public string GetSingleMusicId(int day)
    {
        // Returns the first track in database order, and throws if no track has a positive chance
        // on that day.
        return GetTodayMusic(day)[0].Id;
    }


    public List<RadioData> GetTodayMusic(int day)
    {
        List<RadioData> datas = new List<RadioData>();

        for (int i = 0; i < Items.Length; i++)
        {
            // Day is 1-based and must be 1 to 39. Only whether the chance is positive matters
            // here, not its size.
            if (Items[i].DayChance[day - 1] > 0)
            {
                datas.Add(Items[i]);
            }
        }

        return datas;
    }

    protected override void DoPostProcess()
    {
        for (int i = 0; i < Items.Length; i++)
        {
            var data = Items[i];

            if (!GameAssetBundleManager.HasAsset(AssetCategory.Music, data.Id))
            {
                Debug.LogWarning("There is no music file with the name: " + data.Id);
            }
        }
    }
}


[Serializable]
public class RadioData : BaseData
{
    public int[] DayChance;

    protected override void LoadFromJson(LitJson.JsonData data)
    {
        // One slot per day at index day - 1. Days that no key covers (30, 32, 34, 35, 37 and 38)
        // stay 0, so no track is picked on them.
        DayChance = new int[39];

        data.TryGetValue("day1", out DayChance[0]);
        int days2To5Chance = 0;
        if (data.TryGetValue("day2-5", out days2To5Chance))
        {
            for (int i = 2; i <= 5; i++)
            {
                DayChance[i - 1] = days2To5Chance;
            }
        }
        data.TryGetValue("day6", out DayChance[5]);
        // Read before the day7-12 range, which skips day 8 so that this single-day value survives.
        // Without the skip, the range would overwrite it.
        data.TryGetValue("day8", out DayChance[7]);
        int days7To12Chance = 0;
        if (data.TryGetValue("day7-12", out days7To12Chance))
        {
            for (int i = 7; i <= 12; i++)
            {
                if (i == 8) continue;
                DayChance[i - 1] = days7To12Chance;
            }
        }
        int days13To18Chance = 0;
        if (data.TryGetValue("day13-18", out days13To18Chance))
        {
            for (int i = 13; i <= 18; i++)
            {
                DayChance[i - 1] = days13To18Chance;
            }
        }
        data.TryGetValue("day19", out DayChance[18]);
        int days20To24Chance = 0;
        if (data.TryGetValue("day20-24", out days20To24Chance))
        {
            for (int i = 20; i <= 24; i++)
            {
                DayChance[i - 1] = days20To24Chance;
            }
        }
        int days25To29Chance = 0;
        if (data.TryGetValue("day25-29", out days25To29Chance))
        {
            for (int i = 25; i <= 29; i++)
            {
                DayChance[i - 1] = days25To29Chance;
            }
        }
        data.TryGetValue("day31", out DayChance[30]);
        data.TryGetValue("day33", out DayChance[32]);
        data.TryGetValue("day36", out DayChance[35]);
        data.TryGetValue("day39", out DayChance[38]);
    }
}
