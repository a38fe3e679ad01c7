/*
 * Gives each window subclass one static instance, reached either through an object that has
 * already run Awake or by loading it on demand through a WindowLoadable<T> created on first use.
 * The constraint T : BaseWindowSingleton<T> gives every subclass its own static fields.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BaseWindowSingleton<T> : BaseWindow where T : BaseWindowSingleton<T>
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
            }

            return instance;
        }
    }

    public static bool IsLoaded => instance != null || (loadable != null && loadable.IsLoaded);

    /// <summary>
    /// Reads only the cached instance, so it never triggers a load and is false before one exists.
    /// </summary>
    public static bool AnyIsOpen => instance != null && instance.IsOpen;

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

    private static T instance;

    private static WindowLoadable<T> loadable;

    private void OnDestroy()
    {
        instance = null;
        if (loadable != null)
        {
            loadable.Destroy();
        }
    }
}
