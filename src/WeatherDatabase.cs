/// <summary>
/// Holds one weather entry per day, each with a start time, an end time and a weather type read
/// from JSON, and exposes them through a day-number indexer.
/// </summary>
public class WeatherDatabase : BaseDatabase<WeatherDatabase, WeatherData>
{
    public static WeatherDatabase Instance
    {
        get
        {
            if (instance == null)
                instance = DataAssetManager.LoadOrCreateDataAsset<WeatherDatabase>(AssetName);

            return instance;
        }
    }

    /// <summary>
    /// Days are numbered from 1, so day 1 reads Items[0]; day 0, or a day beyond the item count, is
    /// out of range.
    /// </summary>
    public WeatherData this[int day]
    {
        get { return Items[day - 1]; }
    }

    private const string AssetName = "WeatherDatabase";
    private const string MenuName = "This is the Police/Data/Weather Database...";
    private static WeatherDatabase instance;
}

[System.Serializable]
public class WeatherData : BaseData
{
    public float Start;
    public float End;
    public WeatherTypes Type;

    protected override void LoadFromJson(LitJson.JsonData data)
    {
        TryParseTime(data, "start", out Start);
        TryParseTime(data, "end", out End);
        TryParseEnum(data, "type", out Type);
    }
}
