/*
 * Holds tactics missions, one per TacticsData row, along with action icons and marker sprites set
 * in the inspector. Missions are picked by exact day. Informant details are addressed by mission
 * id and a 1-based informant number, which static helpers turn into sprite, prefab and
 * localization keys. The instance comes either from DataAssetManager through Instance or from the
 * asset bundle through Preload. Whichever runs first is kept, since both assign only when the
 * field is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "TacticsDatabase", menuName = "This is the Poilice/Tactics Database")]
public class TacticsDatabase : BaseDatabase<TacticsDatabase, TacticsData>
{
    const string AssetName = "TacticsDatabase";

    static TacticsDatabase instance;

    public static TacticsDatabase Instance
    {
        get
        {
            if (instance == null) instance = DataAssetManager.LoadOrCreateDataAsset<TacticsDatabase>(AssetName);
            return instance;
        }
    }

    public static void Preload()
    {
        if (instance == null)
        {
            instance = GameAssetBundleManager.LoadScriptableObject<TacticsDatabase>(AssetCategory.Data, AssetName);
        }
    }

    public static Sprite GetActionIcon(TacticsActions action)
    {
        // Linear search over the inspector list: the first matching entry wins, and an action with
        // no entry returns null.
        for (int i = 0; i < Instance.Actions.Count; i++)
        {
            var data = Instance.Actions[i];

            if (data.Action == action)
            {
                return data.Icon;
            }
        }

        return null;
    }


    #region Items

    [SerializeField]
    public Sprite[] Markers;

    [SerializeField]
    List<TacticsActionData> Actions = new List<TacticsActionData>();

    public List<TacticsData> GetItemsForDay(int day)
    {
        List<TacticsData> datas = new List<TacticsData>();

        foreach (var data in Items)
        {
            if (data.Day == day)
            {
                datas.Add(data);
            }
        }

        return datas;
    }

    public static Sprite GetTacticalMap()
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Tactics, "TACTICS_MAP");
    }

    public static TacticalMapWithClues GetTacticalMapWithClues(string id)
    {
        // Loads a prefab keyed by the mission id plus "_HINTS".
        return GameAssetBundleManager.LoadPrefab<TacticalMapWithClues>(AssetCategory.Tactics, id + "_HINTS");
    }

    public static Sprite GetInformantPortrait(string id, int index)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.Tactics, id + "_INFO" + index);
    }

    public static string GetTextId(string id)
    {
        return id + "_TEXT";
    }

    public static string GetInformantNameId(string id, int index)
    {
        // Key pattern shared by the informant helpers: id "T1" with index 2 gives "T1_INFO_NAME2".
        return id + "_INFO_NAME" + index;
    }

    public static string GetInformantDescriptionId(string id, int index)
    {
        return id + "_INFO_DESC" + index;
    }

    public static string GetInformantPreludeId(string id, int index)
    {
        return id + "_INFO_PRELUDE" + index;
    }

    public static string GetInformantPropositionId(string id, int index)
    {
        return id + "_INFO_PROP" + index;
    }

    public static string GetInformantHintId(string id, int index)
    {
        return id + "_INFO_HINT" + index;
    }

    public static Color GetInformantColor(string id, int index)
    {
        // Reads the static field rather than Instance, so Instance or Preload must have run first.
        // Index 1 to 3 maps to Colors[0] to Colors[2].
        return instance[id].Colors[index - 1];
    }


    #endregion
}

[Serializable]
public class TacticsActionData
{
    public TacticsActions Action;
    public Sprite Icon;
}

[Serializable]
public class TacticsData : CallData
{
    public string CrimeType;
    public float Duration;
    public int WeekPool;
    public TimeRanges TimeRange;
    public bool HasHostage;
    public int[] OverrideInformantOrder;

    public bool HasInformants;
    /// <summary>
    /// Three slots, one per informant, filled at index i - 1 during parsing.
    /// </summary>
    public string[] LootBargains = new string[3];
    public int[] MoneyBargains = new int[3];
    public Color[] Colors = new Color[3];

    protected override void LoadFromJson(LitJson.JsonData data)
    {
        base.LoadFromJson(data);

        data.TryGetValue("type", out CrimeType);
        data.TryGetValue("duration", out Duration);
        data.TryGetValue("week", out WeekPool);
        TryParseEnum(data, "time_range", out TimeRange);
        data.TryGetValue("hostage", out HasHostage);

        HasInformants = false;
        for (int i = 1; i <= 3; i++)
        {
            string bargainId = null;
            data.TryGetValue("informant_bargain" + i, out bargainId);
            if (bargainId != null)
            {
                // A leading "$" marks money, so "$250" stores 250 in MoneyBargains, and text after
                // the "$" that is not an integer makes int.Parse throw. Any other value is a loot
                // id.
                if (bargainId.StartsWith("$"))
                {
                    MoneyBargains[i - 1] = int.Parse(bargainId.Remove(0, 1));
                }
                else
                {
                    LootBargains[i - 1] = bargainId;
                }
            }
            // Only a loot bargain sets HasInformants; a slot that has only a money bargain does
            // not.
            if (!string.IsNullOrEmpty(LootBargains[i - 1]))
            {
                HasInformants = true;
            }
            TryParseColor(data, "informant_color" + i, out Colors[i - 1]);
        }
    }
}
