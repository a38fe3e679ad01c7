/*
 * Routes save and settings reads and writes through one registered IStorageService; the static
 * constructor picks StandardStorageService on every platform except Xbox One and PS4. Each public
 * load or save first checks IsInitialized. If that is false it logs and answers NotInitialized
 * with null bytes; otherwise it forwards to the service and passes the result to a null-checked
 * callback. Code that needs storage before it is ready queues an action that runs once the service
 * reports readiness. LoadDataCoroutine drives startup: it loads progress, offers a retry on
 * failure, then fades in and applies the current settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using UnityEngine;

public class GameStorageManager
{
	public static Boolean IsInitialized
	{
		// True only when a service is registered and that service reports itself ready.
		get { return GameStorageManager.service != null && GameStorageManager.service.IsInitialized; }
	}

	/// <summary>
	/// Reset to false at the start of every LoadData, and set true when the player declines to
	/// retry after any load failure, not only a corrupt file.
	/// </summary>
	public static Boolean SaveFileWasCorrupted { get; private set; }

	public static void RegisterStorage(IStorageService service)
	{
		GameStorageManager.service = service;
		// A service that is ready at once runs the queued callbacks now; one that becomes ready
		// later must call NotifyServiceInitialization.
		if (service.IsInitialized)
		{
			RaiseInitializeCallbacks();
		}
	}

	public static void RegisterInitializationCallback(Action callback)
	{
		// Once storage is ready the callback runs immediately and is not queued, so each
		// registered callback runs at most once.
		if (GameStorageManager.IsInitialized)
		{
			if (callback != null)
				callback();
		}
		else if (callback != null)
		{
			callbacks.Add(callback);
		}
	}

	public static void NotifyServiceInitialization()
	{
		// Runs and clears the queue without checking IsInitialized.
		RaiseInitializeCallbacks();
	}

	public static void LoadProgress(Action<Byte[], StorageResults> callback)
	{
		if (!IsInitialized)
		{
			Debug.LogError("storage service is not initialized.");
			if (callback != null)
			{
				callback(null, StorageResults.NotInitialized);
			}
			return;
		}
		service.LoadProgress(delegate (Byte[] bytes, StorageResults error)
		{
			if (callback != null)
			{
				callback(bytes, error);
			}
		});
	}

	public static void SaveProgress(Byte[] bytes, Boolean isRetry, Action<StorageResults> callback)
	{
		if (!IsInitialized)
		{
			Debug.LogError("storage service is not initialized.");
			if (callback != null)
			{
				callback(StorageResults.NotInitialized);
			}
			return;
		}
		service.SaveProgress(bytes, isRetry, delegate (StorageResults result)
		{
			if (callback != null)
			{
				callback(result);
			}
		});
	}

	public static void LoadSettings(Action<Byte[], StorageResults> callback)
	{
		if (!IsInitialized)
		{
			Debug.LogError("storage service is not initialized.");
			if (callback != null)
			{
				callback(null, StorageResults.NotInitialized);
			}
			return;
		}
		service.LoadSettings(delegate (Byte[] bytes, StorageResults error)
		{
			if (callback != null)
			{
				callback(bytes, error);
			}
		});
	}

	public static void SaveSettings(Byte[] bytes, Boolean isRetry, Action<StorageResults> callback)
	{
		if (!IsInitialized)
		{
			Debug.LogError("storage service is not initialized.");
			if (callback != null)
			{
				callback.Invoke(StorageResults.NotInitialized);
			}
			return;
		}
		service.SaveSettings(bytes, isRetry, delegate (StorageResults error)
		{
			if (callback != null)
			{
				callback(error);
			}
		});
	}

	private static void RaiseInitializeCallbacks()
	{
		foreach (Action action in callbacks)
		{
			action();
		}
		callbacks.Clear();
	}

	public static System.Collections.IEnumerator LoadDataCoroutine()
	{
		Boolean waitingForStorage = true;
		LoadData(delegate
		{
			waitingForStorage = false;
		});
		// Suspends the coroutine until LoadData reports completion, so settings are applied only
		// after progress has loaded or the player has chosen to go on.
		yield return new WaitWhile(() => waitingForStorage);
		ScreenFade.FadeIn(null);
		GameSettings.Current.ApplyAudioOptions();
		GameSettings.Current.ApplyOtherOptions();
		GameSettings.Current.ApplyGraphicsOptions();
		yield break;
	}

	private static void LoadData(Action callback)
	{
		SaveFileWasCorrupted = false;
		GameManager.TryLoadingProgress(delegate (StorageResults result)
		{
			// A missing file counts as a normal outcome, so a first launch continues without an
			// error prompt.
			if (result == StorageResults.Success || result == StorageResults.FileNotFound)
			{
				callback();
			}
			else
			{
				string text = (result != StorageResults.FileCorrupted) ? TextDatabase.Localize("LoadErrorMessage", true) : TextDatabase.Localize("LoadErrorMessageCorrupt", true);
				ScreenFade.ShowFullScreenMessage(text, TextDatabase.Localize("Retry", true), TextDatabase.Localize("Continue", true), delegate (Int32 choice)
				{
					ScreenFade.HideFullScreenMessage(delegate
					{
						// Choice 1 restarts the whole load, recursing until it succeeds or another
						// choice is made; the message is hidden before either branch runs.
						if (choice == 1)
						{
							LoadData(callback);
						}
						else
						{
							SaveFileWasCorrupted = true;
							callback();
						}
					});
				});
			}
		});
	}

	private static IStorageService service;

	private static List<Action> callbacks = new List<Action>();

	static GameStorageManager()
	{
		// Xbox One and PS4 get no service here, so storage calls there answer NotInitialized until
		// some other service is registered.
		if (Application.platform != RuntimePlatform.XboxOne && Application.platform != RuntimePlatform.PS4)
		{
			GameStorageManager.RegisterStorage(new StandardStorageService());
		}
	}
}
