/*
 * Storage service whose load and save methods do nothing and never invoke their callbacks, so a
 * caller waiting on a result gets none; its busy and initialized flags always read false.
 */
using System;

public class PS4StorageService : IStorageService
{
    const string progressFileName = "Progress";

    const string settingsFileName = "Settings";

    public static bool IsBusy
    {
        get { return false ; }
    }

    public bool IsInitialized
    {
        get { return false ; }
    }

    void IStorageService.LoadProgress(Action<byte[], StorageResults> callback)
    {
    }

    void IStorageService.LoadSettings(Action<byte[], StorageResults> callback)
    {
    }

    void IStorageService.SaveProgress(byte[] bytes, bool isRetry, Action<StorageResults> callback)
    {
    }

    void IStorageService.SaveSettings(byte[] bytes, bool isRetry, Action<StorageResults> callback)
    {
    }
}
