/// <summary>
/// Manage window initialization.
/// Use this class to get window instance.
/// </summary>
public class WindowLoadable<T> where T : BaseWindow
{
	private T instance;
	private static T loadedPrefab;
	private bool queued;

	/// <summary>
	/// Returns window instance. Loads window if it's not loaded yet.
	/// </summary>
	public T Instance
	{
		get
		{
			// If instance is not loaded, call Load function (because Instance getter is called first time)
			if (instance == null)
				LoadWindow();

			return instance;
		}
	}

	/// <summary>
	/// Get is window loaded, or not
	/// If not loaded: don't call Instance getter if you don't want to load it
	/// </summary>
	public bool IsLoaded
	{
		// True once the prefab is cached, even if this loader has not created its instance yet.
		get { return instance != null || loadedPrefab != null; }
	}

	public void Preload()
	{
		if (instance == null && loadedPrefab != null)
		{
			LoadWindow();
			return;
		}

		// queued stops a second async request for the same window while the first is still
		// pending.
		if (instance == null && !queued && loadedPrefab == null)
		{
			UIAssetBundleAsyncLoadQueue.EnqueueLoad(GetResourcePath(), (obj) =>
			{
				// Another loader may have cached the prefab while this request waited, so the
				// first result is kept.
				if (loadedPrefab == null)
					loadedPrefab = obj.GetComponent<T>();

				LoadWindow();
			});

			queued = true;
		}
	}

	public void Destroy()
	{
		// Drops only this loader's reference; the shared prefab stays cached.
		instance = null;
	}
	#region Private Methods

	private void LoadWindow()
	{
		if (instance != null)
			return;

		// Nothing is created before the map window manager is ready; Instance then returns null
		// and a later call retries.
		if (!MapWindowManager.IsReady)
			return;

		if (loadedPrefab != null)
		{
			CreateWindow(loadedPrefab);
		}
		else
		{
			loadedPrefab = GameAssetBundleManager.LoadPrefab<T>(AssetCategory.UI, GetResourcePath());

			if (loadedPrefab != null)
				CreateWindow(loadedPrefab);
		}
	}

	private void CreateWindow(T prefab)
	{
		if (prefab == null)
		{
			UnityEngine.Debug.LogError("Unable to load prefab for " + GetResourcePath());
			return;
		}

		instance = UnityEngine.Object.Instantiate<T>(prefab);

		if (instance == null)
		{
			UnityEngine.Debug.LogError("Unable to create window for " + GetResourcePath());
			return;
		}

		MapWindowManager.AddWindow(instance, instance.Layer);
	}

	private string GetResourcePath()
	{
		// The asset name in the UI bundle is the window class name, e.g. a FriendsWindow loads
		// "FriendsWindow".
		return typeof(T).Name;
	}
	#endregion
}
