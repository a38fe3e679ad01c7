/*
 * Reports itself never ready, so GameStorageManager answers NotInitialized and never reaches these
 * empty methods, which would not invoke their callbacks.
 */
using System;
using UnityEngine;

public class SwitchStorageService : IStorageService
{
	Boolean IStorageService.IsInitialized
	{
		get { return false; }
	}

	void IStorageService.LoadProgress(Action<Byte[], StorageResults> callback)
	{
	}

	void IStorageService.LoadSettings(Action<Byte[], StorageResults> callback)
	{
	}

	void IStorageService.SaveProgress(Byte[] bytes, Boolean isRetry, Action<StorageResults> callback)
	{
	}

	void IStorageService.SaveSettings(Byte[] bytes, Boolean isRetry, Action<StorageResults> callback)
	{
	}
}
