/*
 * Holds saved progress: the day-zero progress, a list of finished day snapshots, and the build
 * version string it was last written with. Save and GetBytes turn the whole object into UTF-16 XML
 * through one shared XmlSerializer. Save then hands the bytes to GameStorageManager, which reports
 * the outcome through the callback. Load asks the storage manager for bytes, deserializes them and
 * passes the result, or null, to its callback. Version parses the stored string into
 * major.minor.build, and the indexer finds a finished day by its Day number.
 */
using System.Xml;
using System.Xml.Serialization;

using System.Collections.Generic;

using System;
using System.IO;
using System.Text;

[Serializable]
public class GameSave
{
    /// <summary>
    /// XmlSerializer also runs this parameterless constructor before it applies stored values, so
    /// any element missing from an older file keeps these defaults.
    /// </summary>
    public GameSave()
    {
        DayZero = new DayZeroProgress();
        GameVersion = BuildInfo.Instance.VersionNumber;
        FinishedDays = new List<GameState>();
    }

    /// <summary>
    /// The game version with which the game has been saved for the last time
    /// </summary>
    /// <value>The game version.</value>
    public string GameVersion { get; set; }


    /// <summary>
    /// Returns an empty Version when the string is empty or has fewer than three dot-separated
    /// parts. A part that fails to parse becomes 0. The third part is first trimmed to its leading
    /// digits, so "1.2.15b" gives 1.2.15 and "1.2.x" gives 1.2.0.
    /// </summary>
    public Version Version
    {
        get
        {
            if (string.IsNullOrEmpty(GameVersion))
                return new Version();

            var numbers = GameVersion.Split('.');
            if (numbers.Length < 3)
                return new Version();

            int major = 0;
            int majorParsed = int.TryParse(numbers[0], out major) ? major : 0;
            int minor = 0;
            int minorParsed = int.TryParse(numbers[1], out minor) ? minor : 0;
            int build = 0;
            int buildParsed = int.TryParse(CleanUpVersion(numbers[2]), out build) ? build : 0;
            return new Version(major, minor, build);
        }
    }

    /// <summary>
    /// Keeps the digits before the first non-digit: "15b" gives "15", "b15" gives "" (which then
    /// fails to parse and becomes 0), and an all-digit string is returned unchanged.
    /// </summary>
    static string CleanUpVersion(string v)
    {
        for(int i = 0; i < v.Length; i++)
        {
            var c = v[i];
            if (!Char.IsDigit(c))
                return v.Substring(0, i);
        }

        return v;
    }

    /// <summary>
    /// Progress in Day Zero if it hasn't being finished
    /// </summary>
    /// <value>The day zero.</value>
    public DayZeroProgress DayZero { get; set; }

    /// <summary>
    /// Gets or sets the finished days.
    /// </summary>
    /// <value>The finished days.</value>
    public List<GameState> FinishedDays { get; set; }

    /// <summary>
    /// GameManager.SaveGame appends each finished day to the end, so this is the most recently
    /// saved day, or null when none exist.
    /// </summary>
    public GameState LastDay { get { return FinishedDays == null || FinishedDays.Count == 0 ? null : FinishedDays[FinishedDays.Count - 1]; } }

    /// <summary>
    /// Gets the <see cref="GameState"/> with the specified day.
    /// </summary>
    /// <param name="day">Day.</param>
    public GameState this[int day]
    {
        get
        {
            // This is a linear search. With duplicate Day values the earliest entry wins, and an
            // unknown day gives null.
            for (int i = 0; i < FinishedDays.Count; i += 1)
            {
                if (FinishedDays[i].Day == day)
                {
                    return FinishedDays[i];
                }
            }
            return null;
        }
    }

    public void Save(bool isRetry, Action<StorageResults> callback)
    {
        try
        {
            // The current build version is stamped before serializing, so the file records the
            // build that wrote it.
            GameVersion = BuildInfo.Instance.VersionNumber;
            MemoryStream memoryStream = new MemoryStream();
            var stream = new StreamWriter(memoryStream, Encoding.Unicode);
            serializer.Serialize(stream, this);
            // Copies the whole buffer from the start into an array sized to the stream length.
            var bytes = new byte[memoryStream.Length];
            memoryStream.Position = 0;
            memoryStream.Read(bytes, 0, (int)memoryStream.Length);

            // Success or failure from storage reaches the caller through the callback. An
            // exception thrown while serializing is reported as OtherError instead.
            GameStorageManager.SaveProgress(bytes, isRetry, callback);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("Error serializing save file: " + e.ToString());
            callback(StorageResults.OtherError);
        }
    }

    /// <summary>
    /// Produces the same XML bytes as Save but leaves GameVersion and storage untouched.
    /// GameManager uses it to attach the save to a bug report.
    /// </summary>
    public byte[] GetBytes()
    {
        byte[] result = null;
        var memoryStream = new MemoryStream();
        using (var stream = new StreamWriter(memoryStream, Encoding.Unicode))
        {
            GameSave.serializer.Serialize(stream, this);
            memoryStream.Position = 0;
            result = new byte[memoryStream.Length];
            memoryStream.Read(result, 0, (int)memoryStream.Length);
        }
        return result;
    }

    public static void Load(Action<GameSave, StorageResults> callback)
    {
        GameStorageManager.LoadProgress((bytes, result) =>
            {
                // Null bytes mean storage produced nothing usable, so the callback gets a null
                // save together with the storage result.
                if (bytes == null)
                {
                    callback(null, result);
                    UnityEngine.Debug.LogWarning("Couldn't load save file: " + result);
                }
                else
                {
                    try
                    {
                        var stream = new MemoryStream(bytes);
                        // The reader prohibits DTDs and has no resolver, so document type
                        // declarations and external references are not processed.
                        using (var reader = new StreamReader(stream, Encoding.Unicode))
                        using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                        {
                            var save = serializer.Deserialize(xmlReader) as GameSave;
                            callback(save, result);
                        }
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError("Error deserializing save file: " + e.ToString());
                        // A parse failure overrides the storage result: the callback gets a null
                        // save and OtherError.
                        callback(null, StorageResults.OtherError);
                    }
                }
            });
    }

    /// <summary>
    /// A single serializer is built once and shared by Save, GetBytes and Load, because building an
    /// XmlSerializer is costly.
    /// </summary>
    private static XmlSerializer serializer = new XmlSerializer(typeof(GameSave));
}
