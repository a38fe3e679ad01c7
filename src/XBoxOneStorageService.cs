/*
 * Storage component whose readiness follows a private flag that nothing here sets, so it stays
 * false. GameStorageManager therefore answers NotInitialized instead of calling these empty
 * operations, none of which invoke their callbacks.
 */
using System;
using UnityEngine;

public class XBoxOneStorageService : MonoBehaviour, IStorageService
{
	private const String ProgressFileName = "Save";

	private const String SettignsFileName = "Settings";

	Boolean IStorageService.IsInitialized
	{
		get { return this.initialized; }
	}

	void IStorageService.LoadProgress(Action<Byte[], StorageResults> callback)
	{
	}

	void IStorageService.LoadSettings(Action<Byte[], StorageResults> callback)
	{
	}

	void IStorageService.SaveProgress(Byte[] bytes, Boolean retry, Action<StorageResults> callback)
	{
	}

	void IStorageService.SaveSettings(Byte[] bytes, Boolean retry, Action<StorageResults> callback)
	{
	}

	private Boolean initialized;
}
