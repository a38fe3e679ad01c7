using LitJson;

/// <summary>
/// Sheet related loaders
/// </summary>
public interface ISheetDataLoader
{
    /// <summary>
    /// Takes the rows of one sheet as JsonData. FlushData and DiscardUnflushedData then keep or
    /// drop what was loaded, and HadError signals a failed load.
    /// </summary>
    void Load(JsonData[] data);
    void HadError();
    void FlushData();
    void DiscardUnflushedData();
    void PostProcess();
    void SaveData();
}
