/*
 * Lazily loaded singleton database of assault entries, plus static lookups that build asset and
 * localization keys by appending fixed suffixes to an assault id. The blueprint and image getters
 * load from the Assaults asset category, while the text getters localize keys such as the id
 * followed by _SPECIALFAIL.
 */
using LitJson;
using System;
using UnityEngine;

[Serializable]
public class AssaultDatabase : BaseDatabase<AssaultDatabase, AssaultData>
{
    private const string AssetName = "AssaultDatabase";
    private const string MenuName = "This is the Police/Data/Assault Database...";

    private static AssaultDatabase instance;

    /// <summary>
    /// Scans Items in order and returns the first entry whose Day matches, or null if none does;
    /// with entries for days 1, 3 and 3, day 3 yields the earlier of the two and day 2 yields null.
    /// </summary>
    internal AssaultData GetTodaysAssault(int day)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            if (Items[i].Day == day)
            {
                return Items[i];
            }
        }

        return null;
    }

    public static AssaultBlueprint GetBlueprint(string id)
    {
        return GameAssetBundleManager.LoadPrefab<AssaultBlueprint>(AssetCategory.Assaults, id + "_BLUEPRINT");
    }

    public static Sprite GetSpecialObjectiveImage(string id)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Assaults, id + "_SPECIAL");
    }

    public static Sprite GetStartImage(string id)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Assaults, id + "_START");
    }

    public static string GetObjectiveDescription(string id)
    {
        return TextDatabase.Localize(id + "_SPECIAL", true);
    }

    public static string GetObjectiveShortText(string id)
    {
        return TextDatabase.Localize(id + "_SPECIALSHORT", true);
    }

    public static string GetObjectiveFailMessage(string id)
    {
        return TextDatabase.Localize(id + "_SPECIALFAIL", true);
    }

    public static string GetObjectiveSuccessMessage(string id)
    {
        return TextDatabase.Localize(id + "_SPECIALSUCCESS", true);
    }

    public static AssaultDatabase Instance
    {
        get
        {
            if (instance == null)
            {
                // First access loads the asset named AssetName, or creates it, and later accesses
                // reuse the cached instance.
                instance = DataAssetManager.LoadOrCreateDataAsset<AssaultDatabase>(AssetName);
            }
            return instance;
        }
    }
}
