/*
 * Wraps asset loading as an IEnumerator so a coroutine can yield on it. MoveNext reports true
 * while IsDone is false, and Current is null, so the coroutine re-checks once per frame. The
 * simulation variant is complete as soon as it is constructed. The async variants start a Unity
 * AssetBundleRequest and are done when that request finishes.
 */
using System.Collections;
using UnityEngine;

public abstract class AssetBundleLoadOperation : IEnumerator
{
    public abstract bool IsDone();
    public object Current
    {
        get
        {
            return null;
        }
    }
    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {
    }
}

public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
    public abstract Object asset { get; }
}

public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
    private Object _asset;

    public AssetBundleLoadAssetOperationSimulation(Object asset)
    {
        _asset = asset;
    }

    public override Object asset
    {
        get
        {
            return _asset;
        }
    }

    public override bool IsDone()
    {
        return true;
    }
}

public class AssetBundleLoadAssetAsyncOperation : AssetBundleLoadAssetOperation
{
    private AssetBundleRequest request;

    public override Object asset
    {
        get
        {
            return request.asset;
        }
    }

    /// <summary>
    /// Must be called before the object is yielded or asset is read: until then request is null, so
    /// IsDone stays false and asset dereferences null.
    /// </summary>
    public void LoadAssetAsync<T>(AssetBundle bundle, string name) where T : UnityEngine.Object
    {
        request = bundle.LoadAssetAsync<T>(name);
    }

    public override bool IsDone()
    {
        return request != null && request.isDone;
    }
}

public class AssetBundleLoadAllAssetsAsyncOperation : AssetBundleLoadAssetOperation
{
    private AssetBundleRequest request;

    public override Object asset
    {
        get
        {
            return request.asset;
        }
    }

    /// <summary>
    /// Same precondition as the single-asset load: IsDone is false and asset is unusable until this
    /// call stores the request.
    /// </summary>
    public void LoadAllAssetsAsync(AssetBundle bundle)
    {
        request = bundle.LoadAllAssetsAsync();
    }

    public override bool IsDone()
    {
        return request != null && request.isDone;
    }
}
