/*
 * Stores progress and settings as two files under Application.persistentDataPath using synchronous
 * File calls, so each callback fires before the interface method returns. It reports itself ready
 * at once, which makes GameStorageManager run queued initialization callbacks as soon as it is
 * registered. Results are only Success, FileNotFound or OtherError, and the isRetry flag does not
 * change behaviour.
 */
using System;
using System.IO;
using UnityEngine;

public class StandardStorageService : IStorageService
{
	Boolean IStorageService.IsInitialized
	{
		get { return true; }
	}

	void IStorageService.LoadProgress(Action<Byte[], StorageResults> callback)
	{
		var result = default(StorageResults);
		var fileBytes = GetFileBytes(StandardStorageService.saveFileName, out result);
		callback(fileBytes, result);
	}

	void IStorageService.LoadSettings(Action<Byte[], StorageResults> callback)
	{
		var result = default(StorageResults);
		var fileBytes = GetFileBytes(StandardStorageService.settingsFileName, out result);
		callback(fileBytes, result);
	}

	void IStorageService.SaveProgress(Byte[] bytes, Boolean isRetry, Action<StorageResults> callback)
	{
		var result = WriteBytesToFile(saveFileName, bytes);
		callback(result);
	}

	void IStorageService.SaveSettings(Byte[] bytes, Boolean isRetry, Action<StorageResults> callback)
	{
		var result = WriteBytesToFile(settingsFileName, bytes);
		callback(result);
	}

	private static Byte[] GetFileBytes(String filename, out StorageResults error)
	{
		String fullFilePath = Application.persistentDataPath + "/" + filename;
		// A missing file answers FileNotFound with null bytes before any read is tried, and
		// without logging an error.
		if (!File.Exists(fullFilePath))
		{
			error = StorageResults.FileNotFound;
			return null;
		}
		Debug.Log("reading from file: " + fullFilePath);
		try
		{
			error = StorageResults.Success;
			return File.ReadAllBytes(fullFilePath);
		}
		catch (Exception ex)
		{
			// The file can still vanish between the existence check and the read, so these
			// exceptions map to FileNotFound; anything else becomes OtherError.
			if (ex is FileNotFoundException || ex is DirectoryNotFoundException)
				error = StorageResults.FileNotFound;
			else
				error = StorageResults.OtherError;
			Debug.LogError(ex.ToString());
			return null;
		}
	}

	private static StorageResults WriteBytesToFile(String filename, Byte[] bytes)
	{
		String fullFilePath = Application.persistentDataPath + "/" + filename;
		Debug.Log("Writing to file: " + fullFilePath);
		try
		{
			File.WriteAllBytes(fullFilePath, bytes);
		    return StorageResults.Success;
		}
		catch (Exception ex)
		{
            // Write failures are classified the same way as reads but are not logged.
            if(ex is FileNotFoundException || ex is DirectoryNotFoundException)
                return StorageResults.FileNotFound;
            return StorageResults.OtherError;
		}
	}

	private const String saveFileName = "Save.xml";

	private const String settingsFileName = "Settings.xml";

}
