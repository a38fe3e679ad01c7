using UnityEngine;

// ========================================================================== //

public static class DataAssetManager
{
    private const string AssetsPath = "Assets";
    private const string ResourcesPath = "AssetBundles/Data";
    private const string AssetExtension = ".asset";

    static public T LoadOrCreateDataAsset<T>( string assetName )
        where T : ScriptableObject
    {
        T asset = GameAssetBundleManager.LoadScriptableObject<T>( AssetCategory.Data, assetName );
        if( asset == null )
            asset = ScriptableObject.CreateInstance<T>();
        return asset;
    }

    #if UNITY_EDITOR
    static public void SaveAsset<T>( T instance )
        where T : ScriptableObject
    {
    }
    #else
    static public void SaveAsset<T>( T instance )
        where T : ScriptableObject
    {}
    #endif
}
