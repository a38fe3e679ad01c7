/*
 * Pulls sheet rows from a web service into loader assets and pushes single values back. GetAllData
 * discards staged rows and queues one request per sheet name, counting outstanding sheets in
 * numNeededItems. Every answer, good or failed, lowers the count. The last answer flushes all
 * selected loaders, runs their PostProcess and SaveData, and fires the done callback once. In the
 * editor, Filter limits fetching and flushing to chosen loader indices. Writes go through WWW
 * requests polled by ContinuationManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

// ========================================================================== //

public class GoogleDataConnector : ScriptableObject
{
    private const string AssetName = "GoogleDataConnector";
    private const string MenuName = "This is the Police/Google Data Connector...";

    static private GoogleDataConnector instance = null;

    public string webServiceUrl = string.Empty;
    public string spreadsheetId = string.Empty;
    public string password = string.Empty;
    public float maxWaitTime = 10;

    public SheetDataLoader[] Loaders;

    [InspectorButton("Get All Data", "GetAllData", false, 50)] [Space(20)]
    public string Filter;
    [ReadOnly]
    public string CurrentStatus;

    /// <summary>
    /// Raised once per queued sheet and lowered once per answer. IsDone and the flush both depend
    /// on it reaching zero.
    /// </summary>
    private int numNeededItems;

    private System.Action doneCallback;

    public bool IsDone
    {
        get
        {
            return numNeededItems <= 0;
        }
    }



    static public GoogleDataConnector Instance
    {
        get
        {
            if ( instance == null )
                instance = DataAssetManager.LoadOrCreateDataAsset <GoogleDataConnector>(AssetName);
            return instance;
        }
    }



    public void GetAllData( System.Action callback )
    {
        // The callback is stored before any request is queued. CallDoneCallback invokes it once
        // when the count reaches zero and then clears it.
        doneCallback = callback;
        GetAllData();
    }



    public void GetAllData()
    {
        // Discard what's unflushed
        foreach( SheetDataLoader loader in Loaders )
            if( loader.SheetLoader is ISheetDataLoader )
                (loader.SheetLoader as ISheetDataLoader).DiscardUnflushedData();
        
        // Staged rows from an earlier call are discarded before new requests are queued, so each
        // run starts from empty staging lists.
        JobScheduler.CancelAll();

        CurrentStatus = "Stablishing Connection... ";
        numNeededItems = 0;

        List<int> filters = GetFilters();

        for( int i=0; i<Loaders.Length; i++ )
        {
            // Filter "0,3" fetches only Loaders[0] and Loaders[3]. An empty filter list, which is
            // always the case outside the editor, selects every loader.
            if( filters.Count > 0 && !filters.Contains(i) )
                continue;
            
            SheetDataLoader loader = Loaders[i];

            if( loader.SheetLoader == null )
            {
                Debug.LogError( "Select the target sheet loader object for: "+loader.SheetNames[0] );
                continue;
            }

            if( ! (loader.SheetLoader is ISheetDataLoader) )
            {
                Debug.LogError( "Rhe target sheet loader object doesn't implement ISheetDataLoader for: "+loader.SheetNames[0] );
                continue;
            }

            // Marking the error makes this loader's next flush keep its old Items.
            if( loader.SheetNames.Length == 0 )
            {
                (loader.SheetLoader as ISheetDataLoader).HadError();
                Debug.LogError( "Enter the sheet name." );
                continue;
            }

            // Every sheet of one loader calls Load on it, so all sheets append to the same staging
            // list.
            for( int j=0; j<loader.SheetNames.Length; j++ )
            {
                // The loader's other sheets are still fetched, but the error flag stops their rows
                // from being committed at flush.
                if( string.IsNullOrEmpty(loader.SheetNames[j]) )
                {
                    (loader.SheetLoader as ISheetDataLoader).HadError();
                    Debug.LogError( "Enter the sheet name." );
                    continue;
                }

                GetData( loader.SheetLoader as ISheetDataLoader, loader.SheetNames[j] );
            }
        }
    }



    private List<int> GetFilters()
    {
        List<int> list = new List<int>();
        if( !Application.isEditor )
            return list;

        // Entries that are not numbers are ignored, so an empty Filter gives an empty list and
        // selects every loader.
        string[] values = Filter.Split( ',' );
        foreach( string value in values )
        {
            int v;
            if( int.TryParse( value, out v ) )
                list.Add( v );
        }
        return list;
    }



    private void GetData( ISheetDataLoader loader, string sheetName )
    {
        // Incremented before the job is scheduled, so the count covers this sheet before any
        // answer can lower it.
        numNeededItems ++;

        string connectionString = webServiceUrl+"?ssid="+spreadsheetId+"&sheet="+sheetName+"&pass="+password+"&action=GetData";

        UnityWebRequest www = null;

        // The first lambda creates and sends the GET request, the second reports true once the
        // request exists and is done, and the third hands the request to LoadDataFromWebRequest.
        JobScheduler.Add(
            ()=>
            {
                Debug.Log("Connecting to webservice on "+ webServiceUrl +" for sheet "+ sheetName);
                www = new UnityWebRequest(connectionString, "GET");
                www.downloadHandler = new DownloadHandlerBuffer();
                www.SendWebRequest();
            },
            ()=>{
                return www != null && www.isDone;
            },
            ()=>{
                LoadDataFromWebRequest( loader, sheetName, www );
            }
        );
    }

    private void LoadDataFromWebRequest( ISheetDataLoader loader, string sheetName, UnityWebRequest www )
    {
        float time = 0f;

        // A request that is not finished here is reported as a timed-out sheet and counted as a
        // failure.
        if (!www.isDone)
        {
            CurrentStatus = "Max wait time reached, connection aborted for: "+sheetName;
            OnSheetFailed( loader );
            Debug.Log( CurrentStatus );

            return;
        }

        if( !string.IsNullOrEmpty(www.error) )
        {
            CurrentStatus = www.error +": "+ sheetName;
            OnSheetFailed( loader );
            Debug.LogError( CurrentStatus );

            return;
        }

        string downloadedString = www.downloadHandler.text;
        Debug.Log(time + " : " + downloadedString);

        CurrentStatus = "Parsing data...";

        // The service answers a wrong password with a JSON string, compared here verbatim with its
        // quotes.
        if( downloadedString == "\"Incorrect Password.\"" )
        {
            CurrentStatus = "Connection error: Incorrect Password.";
            OnSheetFailed( loader );
            Debug.LogError( CurrentStatus );

            return;
        }

        JsonData[] jsonArray;
        try
        {
            // The response must be a top-level JSON array of row objects. Anything else takes the
            // parse-failure path.
            jsonArray = JsonMapper.ToObject<JsonData[]>(downloadedString);
        }
        catch
        {
            CurrentStatus = "Data error: could not parse retrieved data as json for sheet: "+ sheetName;
            OnSheetFailed( loader );
            Debug.LogError( CurrentStatus );
            return;
        }

        loader.Load( jsonArray );

        numNeededItems --;

        // Flushing happens only after the last sheet returns, so all sheets of a loader are in
        // place before Items is replaced. If the last response was a failure, the error path
        // flushes instead.
        if( numNeededItems == 0 )
        {
            CurrentStatus = "Data Retrieved!";

            // Runs once per GetAllData round, after the last answer.
            FlushData();
        }

        CallDoneCallback();
    }

    /// <summary>
    /// A failed sheet still counts as answered; the last answer flushes what the others loaded.
    /// </summary>
    private void OnSheetFailed( ISheetDataLoader loader )
    {
        numNeededItems --;
        loader.HadError();
        if( numNeededItems == 0 )
            FlushData();
        CallDoneCallback();
    }

    /// <summary>
    /// Two passes: every loader flushes before any post-processes. That way, checks such as
    /// CrimeDatabase validating loot ids against LootDatabase see every database's new Items.
    /// </summary>
    private void FlushData()
    {
        List<int> filters = GetFilters();
        for( int i=0; i<Loaders.Length; i++ )
        {
            if( filters.Count > 0 && !filters.Contains(i) )
                continue;
            SheetDataLoader loader = Loaders[i];
            if( !(loader.SheetLoader is ISheetDataLoader) )
                continue;
            (loader.SheetLoader as ISheetDataLoader).FlushData();
        }
        for( int i=0; i<Loaders.Length; i++ )
        {
            if( filters.Count > 0 && !filters.Contains(i) )
                continue;
            SheetDataLoader loader = Loaders[i];
            if( !(loader.SheetLoader is ISheetDataLoader) )
                continue;
            (loader.SheetLoader as ISheetDataLoader).PostProcess();
            (loader.SheetLoader as ISheetDataLoader).SaveData();
        }
    }

    private void CallDoneCallback()
    {
        // The callback stays pending until every queued sheet has answered.
        if( numNeededItems == 0 && doneCallback != null )
        {
            doneCallback.Invoke();
            doneCallback = null;
        }
    }

    public void SaveDataOnTheCloud( string sheetName, string key, string value, System.Action<bool> callback = null )
    {
        SendData( sheetName, key, value, callback );
    }



    private void SendData( string sheetName, string key, string value, System.Action<bool> callback )
    {
        // Only the value is URL-escaped. The key is inserted as given.
        string connectionString =
            webServiceUrl+"?ssid="+spreadsheetId+"&sheet="+sheetName+"&pass="+password+"&val1="+key+"&val2="+WWW.EscapeURL(value)+"&action=SetData";

        WWW www = new WWW(connectionString);

        ContinuationManager.Add(
            ()=> { return www.isDone; },

            ()=>
            {
                // The isDone check matters because CancelAllJobs can run this continuation early.
                // An unfinished request is then reported as a failure through the callback.
                if( www.isDone && string.IsNullOrEmpty(www.error) )
                {
                    Debug.Log( "SentData! key: " + key + ", value: " + value );
                    if( callback != null )
                        callback( true );
                }
                else
                {
                    Debug.LogWarning("SentData error: " + www.error);
                    if( callback != null )
                        callback( false );
                }
            },

            float.MaxValue
        );
    }

    public void SaveDataExtraOnTheCloud( string sheetName, string key, string value1, string value2, System.Action<bool> callback = null )
    {
        SendDataExtra( sheetName, key, value1, value2, callback );
    }



    private void SendDataExtra( string sheetName, string key, string value1, string value2, System.Action<bool> callback )
    {
        // Same as SendData with a second escaped value in val3. The success log shows only the
        // first value.
        string connectionString =
            webServiceUrl+"?ssid="+spreadsheetId+"&sheet="+sheetName+"&pass="+password+"&val1="+key+"&val2="+WWW.EscapeURL(value1)+"&val3="+WWW.EscapeURL(value2)+"&action=SetDataExtra";

        WWW www = new WWW(connectionString);

        ContinuationManager.Add(
            ()=> { return www.isDone; },

            ()=>
            {
                if( www.isDone && string.IsNullOrEmpty(www.error) )
                {
                    Debug.Log( "SentData! key: " + key + ", value: " + value1 );
                    if( callback != null )
                        callback( true );
                }
                else
                {
                    Debug.LogWarning("SentData error: " + www.error);
                    if( callback != null )
                        callback( false );
                }
            },

            float.MaxValue
        );
    }

    /// <summary>
    /// Pairs a loader asset with the sheet names it reads. The field is typed ScriptableObject, so
    /// ISheetDataLoader support is checked at run time. The pair's position in Loaders is the index
    /// that Filter refers to.
    /// </summary>
    [Serializable]
    public class SheetDataLoader
    {
        public ScriptableObject SheetLoader;
        public string[] SheetNames;
    }
}
