/*
 * Holds per-day counts of random real crimes and false alarms, behind a shared instance loaded
 * once and cached. Rows are used by position, so Items must be in day order, with day 1 at
 * Items[0].
 */
using System;
using LitJson;
using UnityEngine;

// ========================================================================== //

[Serializable]
public class CrimeScheduleDatabase : BaseDatabase<CrimeScheduleDatabase, CrimeScheduleData>
{
    const string AssetName = "CrimeScheduleDatabase";
    const string MenuName = "This is the Police/Data/Crime Schedule Database...";

    static public CrimeScheduleDatabase Instance
    {
        get
        {
            if ( instance == null )
                instance = DataAssetManager.LoadOrCreateDataAsset <CrimeScheduleDatabase>(AssetName);
            return instance;
        }
    }
    static CrimeScheduleDatabase instance;


    /// <summary>
    /// Day is 1-based: day 3 reads Items[2]. A day outside 1 to Items.Length throws.
    /// </summary>
    public int GetTodayRandomRealCrimes( int day )
    {
        return Items[day-1].Crimes;
    }

    public int GetTodayRandomFalseCrimes( int day )
    {
        return Items[day-1].FalseCrimes;
    }
}

// ========================================================================== //

[Serializable]
public class CrimeScheduleData : BaseData
{
    public int Crimes;
    public int FalseCrimes;



    protected override void LoadFromJson( JsonData data )
    {
        data.TryGetValue( "crimes", out Crimes );
        // The false-alarm count comes from the "false" column.
        data.TryGetValue( "false", out FalseCrimes );
    }
}
