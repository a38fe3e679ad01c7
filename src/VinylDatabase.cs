/*
 * Provides per-record data with a color, and loads each record's cover sprite and music clip from
 * the Music asset category, both named from the record id. After import, DoPostProcess warns for
 * each record that lacks a music asset.
 */
using UnityEngine;

public class VinylDatabase : BaseDatabase<VinylDatabase, VinylData>
{
    public static VinylDatabase Instance
    {
        get
        {
            if (instance == null)
                instance = DataAssetManager.LoadOrCreateDataAsset<VinylDatabase>(AssetName);

            return instance;
        }
    }

    /// <summary>
    /// The cover asset name is the id with "Cover" appended; for example, "Track1" loads
    /// "Track1Cover".
    /// </summary>
    public static Sprite GetCoverImage(string id)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Music, id + "Cover");
    }

    public static AudioClip GetMusic(string id)
    {
        return GameAssetBundleManager.Load<AudioClip>(AssetCategory.Music, id);
    }

    private const string AssetName = "VinylDatabase";
    private const string MenuName = "This is the Police/Data/Vinyl Database...";
    private static VinylDatabase instance;

    protected override void DoPostProcess()
    {
        for (int i = 0; i < Items.Length; ++i)
        {
            var item = Items[i];
            if (GameAssetBundleManager.HasAsset(AssetCategory.Music, item.Id) == false)
                Debug.LogWarning("There is no music file with the name: " + item.Id);
        }
    }
}

[System.Serializable]
public class VinylData : BaseData
{
    public Color Color;
    protected override void LoadFromJson(LitJson.JsonData data)
    {
        TryParseColor(data, "color", out this.Color);
    }
}
