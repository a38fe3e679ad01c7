/*
 * Lists investigations by day and builds the asset names for their images, frames, suspect
 * portraits and suspect name ids, all derived from the investigation id. It also holds clue colors
 * and action icons. After loading, it assigns each investigation's GangId from GangDatabase.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvestigationDatabase : BaseDatabase<InvestigationDatabase, InvestigationData>
{
	/// <summary>
	/// Five colors by default.
	/// </summary>
	public Color[] ClueColors = new Color[5];

	[SerializeField]
	private Sprite[] InvestigationActionIcons;

	private static InvestigationDatabase instance;

	private new const string AssetName = "InvestigationDatabase";

	private new const string MenuName = "This is the Police/Data/Investigation Database...";

	public List<InvestigationData> GetItemsForDay(int day)
	{
		List<InvestigationData> list = new List<InvestigationData>();
		foreach (InvestigationData item in base.Items)
		{
			if (item.Day == day)
			{
				list.Add(item);
			}
		}
		return list;
	}

	public static string GetInvestigationImagePath(string id)
	{
		return id + "_IMAGE";
	}

	public static Sprite GetInvestigationImage(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Investigations, GetInvestigationImagePath(id));
	}

	/// <summary>
	/// Returns a name id rather than text; I1 and 2 give I1_SUSPECTNAME2.
	/// </summary>
	public static string GetSuspectNameId(string id, int index)
	{
		return id + "_SUSPECTNAME" + index;
	}

	public static Sprite GetSuspectPortrait(string id, int index)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Investigations, id + "_PORTRAIT" + index);
	}

	public static string GetInvestigationBeginFramePath(string id)
	{
		return id + "_FRAME_FIRST";
	}

	public static Sprite GetInvestigationBeginFrame(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Investigations, GetInvestigationBeginFramePath(id));
	}

	public static string GetInvestigationEndFramePath(string id)
	{
		return id + "_FRAME_LAST";
	}

	public static Sprite GetInvestigationEndFrame(string id)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Investigations, GetInvestigationEndFramePath(id));
	}

	public static string GetInvestigationFramePath(string id, int suspect, int frame)
	{
		// Suspect and frame numbers are joined without a separator, so suspect 2 and frame 3 give
		// id_Frame23.
		return id + "_Frame" + suspect + frame;
	}

	public static Sprite GetInvestigationFrame(string id, int suspect, int frame)
	{
		return GameAssetBundleManager.Load<Sprite>(AssetCategory.Investigations, GetInvestigationFramePath(id, suspect, frame));
	}

	/// <summary>
	/// Reads the static instance field directly, so Instance must have been accessed before this is
	/// called. FindClues uses the first icon, and any other action uses its enum value as the
	/// index.
	/// </summary>
	public static Sprite GetActionIcon(InvestigationActions action)
	{
		if (action == InvestigationActions.FindClues)
		{
			return instance.InvestigationActionIcons[0];
		}
		return instance.InvestigationActionIcons[(int)action];
	}

	/// <summary>
	/// Fills GangId for every investigation through GangDatabase and discards the member index;
	/// investigations tied to no gang get null.
	/// </summary>
	protected override void DoPostProcess()
	{
		for (int i = 0; i < base.Items.Length; i++)
		{
			InvestigationData data = base.Items[i];
			GangDatabase.Instance.GetGangMemberIndexByInvestigation(data.Id, out data.GangId);
		}
	}

	public static InvestigationDatabase Instance
	{
		get
		{
			if (instance == null)
			{
				instance = DataAssetManager.LoadOrCreateDataAsset<InvestigationDatabase>(AssetName);
			}
			return instance;
		}
	}
}
