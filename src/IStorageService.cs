/// <summary>
/// Result codes for storage calls, plus a contract that saves and loads progress and settings as
/// raw bytes. Every outcome is reported through a callback taking one of these codes.
/// </summary>
public enum StorageResults
{
    Success,
    FileNotFound,
    NotEnoughSpace,
    NotInitialized,
    OtherError,
    FileCorrupted
}

public interface IStorageService
{
    bool IsInitialized { get; }

    void SaveProgress(byte[] bytes, bool isRetry, System.Action<StorageResults> callback);
    void LoadProgress(System.Action<byte[], StorageResults> callback);

    void SaveSettings(byte[] bytes, bool isRetry, System.Action<StorageResults> callback);
    void LoadSettings(System.Action<byte[], StorageResults> callback);
}
