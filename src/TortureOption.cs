/*
 * Wraps one torture type's data for a gang member and exposes its HP and WP values, localized
 * texts and sound. The reply key combines the gang id, the member position and the type.
 */
using System.Xml.Serialization;
using UnityEngine;

public class TortureOption
{
    private GangMemberData.TortureData data;
    private string gangId;
    private int memberIndex;

    public TortureOption(string gangId, int memberIndex, GangTortureTypes type)
    {
        this.gangId = gangId;
        this.memberIndex = memberIndex;
        // Data is fetched once here, so member data must exist for this gang id and member index.
        data = GangMemberDatabase.Instance.GetMemberData(gangId, memberIndex).GetTortureData(type);
        ReplyShown = false;
    }

    public GangTortureTypes Type { get { return data.Type; } }

    public string Title { get { return data.Type.GetTitle(); } }

    public string Description { get { return data.Type.GetDescription(); } }

    public string Reply { get { return TextDatabase.Localize(gangId + "_" + memberIndex + "_" + data.Type + "_REPLY"); } }

    public bool ReplyShown { get; set; }

    public int HP { get { return data.HP; } }

    public int WP { get { return data.WP; } }

    public AudioClip Sound { get { return GameAssetBundleManager.Load<AudioClip>(AssetCategory.Sounds, "Tortures_" + data.Type); } }
}
