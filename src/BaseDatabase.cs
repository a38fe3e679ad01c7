/*
 * Generic base for sheet-backed databases: a serialized Items array, Id lookup through a
 * dictionary built on demand, and ISheetDataLoader staging. Loading runs in this order:
 * DiscardUnflushedData clears staging, Load stages rows from each sheet, HadError marks a failed
 * sheet, and FlushData swaps staged rows into Items unless an error was marked. PostProcess and
 * SaveData come after that. BaseData supplies the row Id and the parsing helpers that the concrete
 * row types use.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

// ========================================================================== //

public class BaseDatabase<TDatabase, TData> : ScriptableObject, ISheetDataLoader
    where TDatabase : ScriptableObject
    where TData : BaseData, new()
{
    /// <summary>
    /// Replaced only by FlushData. Lookups read it through the dictionary.
    /// </summary>
    public TData[] Items;


    /// <summary>
    /// On a miss it logs an error and returns null instead of throwing.
    /// </summary>
    public TData this[string id]
    {
        get
        {
            TData value;
            if( !TryGetValue(id, out value) )
            {
                Debug.LogError( "No item with the ID: '"+id+"' of type '"+ typeof(TData).Name +"' exists." );
                return null;
            }
            return value;
        }
    }

    /// <summary>
    /// A lookup cache over Items. It is null until the first lookup and is set back to null after
    /// every Load, so the next lookup rebuilds it.
    /// </summary>
    private Dictionary<string, TData> dic;


    public bool TryGetValue( string id, out TData value )
    {
        if( dic == null )
        {
            dic = new Dictionary<string, TData>();

            if( Items != null )
            {
                // If Ids repeat, the later item overwrites the earlier one, so the last row with
                // an Id wins.
                foreach( TData newVal in Items )
                    dic[ newVal.Id ] = newVal;
            }
        }

        if( !dic.TryGetValue( id, out value ) )
            return false;

        return true;
    }

    public bool ContainsId( string id )
    {
        TData value;
        return TryGetValue( id, out value );
    }

    #region Data Loading

    private bool hadError;
    /// <summary>
    /// Staging list that FlushData turns into Items. Flush and discard set it to null, and Load
    /// creates it again when needed.
    /// </summary>
    private List<TData> loadingList = new List<TData>();


    protected virtual void DoPostProcess()
    {}

    /// <summary>
    /// Each row is parsed into a fresh TData. Rows whose Id stays empty are dropped. This includes
    /// rows where reading "id" threw, because Load catches the exception and leaves Id unset.
    /// </summary>
    void ISheetDataLoader.Load( JsonData[] data )
    {
        if( loadingList == null )
            loadingList = new List<TData>();

        for( int i=0; i<data.Length; i++ )
        {
            TData newItem = new TData();
            newItem.Load( data[i] );
            if( !string.IsNullOrEmpty(newItem.Id) )
            {
                // Check for existing entry
                TData existingItem;
                // The lookup only sees the committed Items, not rows staged earlier in this load.
                // When the Id already exists, the existing instance is staged rather than the new
                // one.
                if( TryGetValue(newItem.Id, out existingItem) )
                {
                    // Update existing entry
                    ReflectionUtils.ShallowCopy( newItem, existingItem );
                    loadingList.Add( existingItem );
                }
                else
                {
                    // Add new entry
                    loadingList.Add( newItem );
                }
            }
        }

        // Reset dictionary
        this.dic = null;
    }

    /// <summary>
    /// The flag stops the next FlushData from committing, so a partly failed fetch keeps the old
    /// Items.
    /// </summary>
    void ISheetDataLoader.HadError()
    {
        hadError = true;
    }

    void ISheetDataLoader.FlushData()
    {
        // The flag is cleared here but staged rows stay in place until DiscardUnflushedData runs.
        if( hadError )
        {
            hadError = false;
            return;
        }

        // If staging is empty, Items is left as it was, so a load that produced no rows never
        // empties the database.
        if( loadingList != null && loadingList.Count > 0 )
            Items = loadingList.ToArray();
        loadingList = null;
    }

    void ISheetDataLoader.DiscardUnflushedData()
    {
        hadError = false;
        if( loadingList != null )
            loadingList.Clear();
        loadingList = null;
    }

    void ISheetDataLoader.PostProcess()
    {
        DoPostProcess();
    }

    /// <summary>
    /// The `as` cast yields null when this object is not a TDatabase.
    /// </summary>
    void ISheetDataLoader.SaveData()
    {
        DataAssetManager.SaveAsset( this as TDatabase );
    }

    #endregion Data Loading
}

// ========================================================================== //

[Serializable]
public abstract class BaseData
{
    public string Id;



    /// <summary>
    /// Id is read first and LoadFromJson runs only when Id is non-empty. Any exception is logged
    /// with the Id and type instead of being thrown, and the fields set before the failure keep
    /// their values.
    /// </summary>
    public void Load( JsonData data )
    {
        try
        {
            Id = (string)data["id"];

            if( !string.IsNullOrEmpty(Id) )
                LoadFromJson( data );
        }
        catch( Exception e )
        {
            Debug.LogError( Id +": "+ GetType() +":\n"+ e );
        }
    }

    protected abstract void LoadFromJson( JsonData data );

    #region Parse Utils
    
    /// <summary>
    /// Keeps the text before the first colon and trims it, so "A : label" becomes "A".
    /// </summary>
    protected static string CleanupId( string id )
    {
        return id.Split(':')[0].Trim();
    }

    protected static bool TryGetCleanedUpId( JsonData data, string key, out string value )
    {
        if( !data.TryGetValue(key, out value) )
            return false;
        value = CleanupId( value );
        return true;
    }

    /// <summary>
    /// Empty entries are skipped and int.Parse accepts surrounding spaces, so "1, ,3" would fail on
    /// the blank-but-not-empty entry while "1,,3" gives [1,3]. An empty string gives an empty
    /// array.
    /// </summary>
    protected static int[] ParseIndices( string text )
    {
        string[] values = text.Split( new[]{','}, System.StringSplitOptions.RemoveEmptyEntries );
        int[] indices = new int[values.Length];
        for( int i=0; i<values.Length; i++ )
            indices[i] = int.Parse( values[i] );
        return indices;
    }

    static private float ParseTime( string timeString )
    {
        System.DateTime time;
        if( !System.DateTime.TryParse(timeString, out time) )
        {
            Debug.LogWarning("Invalid time string: "+ timeString);
            return 0;
        }

        // Converts to fractional hours: 01:30 gives 1.5. Times earlier than FullDayStartHour get
        // 24 added, so after-midnight times sort after evening ones.
        float dayTime = time.Hour + (time.Minute/60.0f) + (time.Second/3600.0f);
        if( dayTime < GameParametersDatabase.Instance.FullDayStartHour )
            dayTime += 24;
        
        return dayTime;
    }



    /// <summary>
    /// Returns true whenever the key exists, even when the text did not parse and the value fell
    /// back to 0.
    /// </summary>
    protected static bool TryParseTime( JsonData data, string id, out float value )
    {
        JsonData timeString;
        if( data.TryGetValue(id, out timeString) )
        {
            value = ParseTime( (string)timeString );
            return true;
        }

        value = 0;
        return false;
    }

    /// <summary>
    /// A missing key gives default(T) and false. Otherwise the result comes from
    /// EnumExtension.TryParse.
    /// </summary>
    protected static bool TryParseEnum<T>( JsonData data, string id, out T value )
    {
        JsonData jsonValue;
        if( data.TryGetValue(id, out jsonValue) )
            return ( EnumExtension.TryParse((string)jsonValue, out value) );
        value = default(T);
        return false;
    }

    /// <summary>
    /// Reads an HTML-style hex colour as the game writes them in rich text, "#RRGGBB" or
    /// "#RRGGBBAA" (the "#" may be left out), e.g. "#AC2B2B" or "#AC2B2BFF".
    /// </summary>
    protected static bool TryParseColor( JsonData data, string key, out Color value )
    {
        value = default(Color);
        string text;
        if( !data.TryGetValue(key, out text) )
            return false;

        string hex = text.Trim().TrimStart('#');
        uint rgba;
        if( (hex.Length != 6 && hex.Length != 8)
            || !uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out rgba) )
        {
            Debug.LogWarning("Invalid color string: "+ text);
            return false;
        }

        // Six digits get full alpha added. "AC2B2B" parses to 0xAC2B2B and becomes 0xAC2B2BFF, so
        // the alpha is 1.
        if( hex.Length == 6 )
            rgba = (rgba << 8) | 0xFF;

        value = new Color( ((rgba >> 24) & 0xFF) / 255f, ((rgba >> 16) & 0xFF) / 255f, ((rgba >> 8) & 0xFF) / 255f, (rgba & 0xFF) / 255f );
        return true;
    }

    /// <summary>
    /// Converts curly quotes to straight ones, an em dash or "--" to an en dash, and an ellipsis
    /// character to three dots, then trims.
    /// </summary>
    protected static string CleanupText( string text )
    {
        return text
        .Replace("“", "\"").Replace("”", "\"")
        .Replace("‘", "'" ).Replace("’", "'" )
        .Replace("—", "–" )
        .Replace("--", "–" )
        .Replace("…", "...")
        .Trim();
    }

    #endregion Parse Utils
}
