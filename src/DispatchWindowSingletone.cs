/// <summary>
/// Gives each concrete dispatch window type T a single static instance. Instance creates a
/// WindowLoadable&lt;T&gt; if none exists, takes its instance and drops the loader. PreloadWindow
/// starts loading without fetching the instance. Awake registers the instance, and OnDestroy clears
/// it and destroys any pending loader. IsLoaded is true when the instance exists or the loader
/// reports loaded.
/// </summary>
public class DispatchWindowSingletone<T> : DispatchWindow where T : DispatchWindowSingletone<T>
{
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                if (loadable == null)
                {
                    loadable = new WindowLoadable<T>();
                }
                instance = loadable.Instance;
                loadable = null;
            }
            return instance;
        }
    }
    public static bool IsLoaded => instance != null || (loadable != null && loadable.IsLoaded);

    private static T instance;
    private static WindowLoadable<T> loadable;

    public static void PreloadWindow()
    {
        if (instance != null)
        {
            return;
        }
        if (loadable == null)
        {
            loadable = new WindowLoadable<T>();
        }
        loadable.Preload();
    }

    protected override void Awake()
    {
        base.Awake();
        instance = this as T;
    }
    private void OnDestroy()
    {
        instance = null;
        if (loadable != null)
        {
            loadable.Destroy();
        }
    }
}
