/*
 * Stores employee records parsed from JSON, along with the shared card sprites, colors, gradients
 * and status icons used to show them. The portrait lookups build an asset-bundle key from the
 * employee Id, a size prefix, the loyalty flag and a uniform index. After loading, post-processing
 * clamps every employee's energy into the range the game parameters allow. Instance loads or
 * creates the asset on first access and then reuses it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class EmployeeDatabase : BaseDatabase<EmployeeDatabase, EmployeeData>
{
	[Space]
	public Sprite CardNormal;
	public Sprite CardInjured;
	public Sprite CardDead;
	public Color PortraitColorInjured;
	public Color ProfessionalismColorNormal;
	public Color ProfessionalismColorInjured;
	public Color ProfessionalismColorDead;
	public Color[] EnergyColors;
	public Color[] SniperEnergyColors;
	public Gradient EnergyColor;
	public Gradient SniperEnergyColor;

	public Sprite HomeIcon;
	public Sprite DrunkIcon;
	public Sprite AlcoholicIcon;
	public Sprite SnitchIcon;
	public Sprite FiredIcon;
	public Sprite RestingIcon;
	public Sprite CuringAlcoholismIcon;
	public Sprite TrainingIcon;
	public Sprite AssaultIcon;
	public Sprite FindFramesIcon;
	public Sprite FindCluesIcon;
	public Sprite[] AssaultEntryA;
	public Sprite[] AssaultEntryB;

	const string AssetName = "EmployeeDatabase";
	const string MenuName = "This is the Police/Data/Employee Database...";
	static EmployeeDatabase instance = null;

	/// <summary>
	/// Builds the small-portrait key. Loyal employees use the Id, with "_" and the uniform index
	/// added when the index is nonzero, so Id "C7" with index 2 gives "C7_2". Any other employee
	/// uses the Id plus "D", and the uniform index is ignored.
	/// </summary>
	public Sprite GetEmployeePortrait(string id, bool isLoyal, int uniformIndex)
	{
		if (isLoyal)
		{
			if (uniformIndex != 0)
				return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, id + "_" + uniformIndex);
			else
				return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, id);
		}
		else
			return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, id + "D");
	}

	/// <summary>
	/// Follows the same key rules as GetEmployeePortrait with a "W" prefix, so "C7", loyal, with
	/// index 0 loads "WC7".
	/// </summary>
	public Sprite GetEmployeePortraitWide(string id, bool isLoyal, int uniformIndex)
	{
		if (isLoyal)
		{
			if (uniformIndex != 0)
				return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, "W" + id + "_" + uniformIndex);
			else
				return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, "W" + id);
		}
		else
			return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, "W" + id + "D");
	}

	/// <summary>
	/// Follows the same key rules with a "B" prefix, so a non-loyal "C7" loads "BC7D".
	/// </summary>
	public Sprite GetEmployeePortraitBig(string id, bool isLoyal, int uniformIndex)
	{
		if (isLoyal)
		{
			if (uniformIndex != 0)
				return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, "B" + id + "_" + uniformIndex);
			else
				return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, "B" + id);
		}
		else
			return GameAssetBundleManager.Load<Sprite>(AssetCategory.Portraits, "B" + id + "D");
	}

	protected override void DoPostProcess()
	{
		foreach (var employee in Items)
			employee.Energy = Mathf.Clamp(employee.Energy, 1, GameParametersDatabase.Instance.EmployeeMaxEnergy);
	}

	public static EmployeeDatabase Instance
	{
		get
		{
			if (instance == null)
				instance = DataAssetManager.LoadOrCreateDataAsset<EmployeeDatabase>(AssetName);
			return instance;
		}
	}
}

[Serializable]
public class EmployeeData : BaseData
{
	public GenderTypes Gender;
	public AgeGroups Age;
	public SkinColors SkinColor;
	public BodyTypes Body;
	public int Professionalism;
	public int Strength;
	public int Intelligence;
	public int Speed;
	public int Stealth;
	public int Shooting;
	public int Negotiation;
	public int Energy;
	public LazynessTypes Laziness;
	public bool IsAlcoholic;
	public int CharacterPreset;
	public int Happiness;
	public int HappinessThreshold;
	public List<TacticsItems> Inventory = new List<TacticsItems>();
	public int TabsPrice;
	public PresetTypes Preset;

	protected override void LoadFromJson(JsonData data)
	{
		// Gender, age, body and laziness are read by direct indexing and parsing rather than
		// through a TryGet call, so each record is expected to carry these keys.
		Gender = EnumExtension.Parse<GenderTypes>(data["gender"].ToString());
		Age = EnumExtension.Parse<AgeGroups>(data["age"].ToString());
		TryParseEnum<SkinColors>(data, "skin", out SkinColor);
		Body = EnumExtension.Parse<BodyTypes>(data["body"].ToString());
		data.TryGetValue("professionalism", out Professionalism);
		data.TryGetValue("strength", out Strength);
		data.TryGetValue("intelligence", out Intelligence);
		data.TryGetValue("speed", out Speed);
		data.TryGetValue("stealth", out Stealth);
		data.TryGetValue("shooting", out Shooting);
		data.TryGetValue("negotiation", out Negotiation);
		data.TryGetValue("energy", out Energy);
		Laziness = EnumExtension.Parse<LazynessTypes>(data["laziness"].ToString());
		data.TryGetValue("alcoholism", out IsAlcoholic);
		data.TryGetValue("character_preset", out CharacterPreset);
		data.TryGetValue("character_preset", out CharacterPreset);
		data.TryGetValue("happiness", out Happiness);
		data.TryGetValue("happiness_threshold", out HappinessThreshold);
		data.TryGetValue("tabs_price", out TabsPrice);
		data.TryGetEnum("preset", out Preset);

		string itemId;
		TacticsItems tacticsItem;
		// Reads up to four slots, inventory1 through inventory4, in order. A missing slot, or a
		// value that does not parse as TacticsItems, is skipped. The list then holds only the
		// valid items and can be shorter than four.
		for (int n = 1; n <= 4; n++)
		{
			if (data.TryGetValue("inventory" + n, out itemId))
			{
				if (EnumExtension.TryParse<TacticsItems>(itemId, out tacticsItem))
					Inventory.Add(tacticsItem);
			}
		}
	}
}
