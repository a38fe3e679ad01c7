/*
 * Stores crime rows together with result sprites and colours, behind a shared instance loaded once
 * and cached. CallData supplies the location, day and time used by call rows. CrimeData adds the
 * crime type, professionalism, duration, weekly pool, time range, flags and up to three loot ids.
 * Crimes are selected either by fixed day or from a weekly random pool. After loading,
 * DoPostProcess caps professionalism and checks loot ids against LootDatabase and dispatch sounds
 * against the asset bundles.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// ========================================================================== //

public class CrimeDatabase : BaseDatabase<CrimeDatabase, CrimeData>
{
    const string AssetName = "CrimeDatabase";
    const string MenuName = "This is the Police/Data/Crime Database...";

    static public CrimeDatabase Instance
    {
        get
        {
            if ( instance == null )
                instance = DataAssetManager.LoadOrCreateDataAsset <CrimeDatabase>(AssetName);
            return instance;
        }
    }
    static CrimeDatabase instance;

    #pragma warning disable 649
    public Sprite SuspectArrested;
    public Sprite SuspectArrestedWide;
    public Sprite SuspectEscaped;
    public Sprite SuspectEscapedWide;
    public Sprite SuspectDead;
    public Sprite SuspectDeadWide;
    public Sprite CiviliansLive;
    public Sprite CiviliansDead;
    public Sprite CopsInjured;
    public Sprite CopsDead;
    public Sprite FalseAlarm;
    public Sprite WrongPlace;
    #pragma warning restore 649

    public Color BadResultColor = Color.red;
    public Color GoodResultColor = Color.green;


    /// <summary>
    /// An exact Day match. Day 0 rows belong to the weekly pool, so they come back only when day is
    /// 0.
    /// </summary>
    public List<CrimeData> GetItemsForDay( int day )
    {
        List<CrimeData> list = new List<CrimeData>();
        foreach( CrimeData data in Items )
        {
            if( data.Day == day )
                list.Add( data );
        }
        return list;
    }


    public List<CrimeData> GetItemsForWeek( int week )
    {
        List<CrimeData> list = new List<CrimeData>();
        foreach( CrimeData data in Items )
        {
            // Only rows with Day 0 form the weekly random pool. Crimes with TimeRange NotRandom are left
            // out of it.
            if( data.Day == 0 && data.WeekPool == week && data.TimeRange != TimeRanges.NotRandom )
                list.Add( data );
        }
        return list;
    }

    static public AudioClip GetInProgressSound( string crimeType )
    {
        // The in-progress sound shares the crime type's name. The complete sound appends "C", so
        // "ROB" gives "ROBC". An empty or null type yields null for the complete sound.
        return GameAssetBundleManager.Load<AudioClip>( AssetCategory.Sounds, crimeType );
    }

    static public AudioClip GetCompleteSound( string crimeType )
    {
        return ( string.IsNullOrEmpty(crimeType) ) ? null : GameAssetBundleManager.Load<AudioClip>(AssetCategory.Sounds, crimeType+"C");
    }

    #region Data Loading

    protected override void DoPostProcess()
    {
        List<string> addedSounds = new List<string>();

        foreach( CrimeData crime in Items )
        {
            // Values above 4200 are replaced with 3800 plus 0 to 8 steps of 50, which lands
            // between 3800 and 4200. For example, 5000 could become 4050. A new random value is
            // drawn on each post-process.
            if( crime.Professionalism > 4200 )
                crime.Professionalism = 3800 + UnityEngine.Random.Range( 0, 9 )*50;

            foreach( string loot in crime.Loot )
            {
                // The indexer logs on a miss itself. This second log adds which crime referenced
                // the bad id.
                if( LootDatabase.Instance[loot] == null )
                    Debug.LogError("Invalid loot id: '"+ loot +"' in '"+ crime.Id +"'");
            }

            string sound = crime.CrimeType;
            // Types longer than six characters are reported as invalid and get no sound check.
            if( string.IsNullOrEmpty(sound) )
                Debug.LogWarning( "Empty crime type for crime: "+ crime.Id );
            else if( sound.Length > 6 )
                Debug.LogError( "Invalid crime type '"+ sound +"' for crime: "+ crime.Id );
            else
            {
                // Each distinct type's sounds are checked once per post-process, even when many
                // crimes share the type.
                if( addedSounds.Contains(sound) )
                    continue;
                addedSounds.Add( sound );

                if( !GameAssetBundleManager.HasAsset(AssetCategory.Sounds, sound) )
                    Debug.LogWarning( "No sound found for dispatch call '"+ sound +"' InProgress." );

                if( !GameAssetBundleManager.HasAsset(AssetCategory.Sounds, sound+"C") )
                    Debug.LogWarning( "No sound found for dispatch call '"+ sound +"' Complete." );
            }
        }
    }

    #endregion Data Loading
}

// ========================================================================== //

[Serializable]
public class CallData : BaseData
{
    public string LocationId;
    public int Day;
    public float Time;


    protected override void LoadFromJson( JsonData data )
    {
        // The location id is cleaned of any ":" suffix. Missing "day" or "time" columns leave Day
        // 0 and Time 0.
        TryGetCleanedUpId( data, "location", out LocationId );

        data.TryGetValue( "day", out Day );
        TryParseTime( data, "time", out Time );
    }



    static protected int[] GetScores( JsonData jsonData )
    {
        // Reads score1 to score8 and stops at the first missing one, so score1, score2 and score4
        // give only two scores.
        List<int> scores = new List<int>( 8 );
        for( int i=0; i<8; i++ )
        {
            int score;
            if( !jsonData.TryGetValue("score"+(i+1), out score) )
                break;
            scores.Add( score );
        }
        return scores.ToArray();
    }
}

// ========================================================================== //

[Serializable]
public class CrimeData : CallData
{
    public string CrimeType;
    public int Professionalism;
    public float Duration;
    public int WeekPool;
    public TimeRanges TimeRange;
    public bool IsFalseAlarm;
    public bool HasCivilians;

    /// <summary>
    /// Rows always start empty here because Load builds a new CrimeData per row.
    /// </summary>
    public List<string> Loot = new List<string>();


    protected override void LoadFromJson( JsonData data )
    {
        base.LoadFromJson( data );

        data.TryGetValue( "type", out CrimeType );
        data.TryGetValue( "professionalism", out Professionalism );
        data.TryGetValue( "duration", out Duration );
        data.TryGetValue( "false_alarm", out IsFalseAlarm );
        data.TryGetValue( "has_civilian", out HasCivilians );
        data.TryGetValue( "week", out WeekPool );
        data.TryGetEnum( "time_range", out TimeRange );


        // Reads loot1 to loot3 and skips empty ones, so gaps close up while the order is kept.
        for( int i=1; i<=3; i++ )
        {
            string lootId = null;
            data.TryGetValue( "loot"+i, out lootId );
            if( !string.IsNullOrEmpty(lootId) )
                Loot.Add( lootId );
        }
    }
}
