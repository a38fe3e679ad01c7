/*
 * Stores text quests tied to crime calls, each with three options. An option's outcome either
 * chains to another quest or ends in a crime result and an injury. Lookups scan Items by CrimeId,
 * and images come from the TextQuests asset category, swapped for a censored variant when the
 * build asks for one. DoPostProcess checks that each outcome's CopsDead flag agrees with a Dead
 * injury and warns when a quest has no image.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextQuestDatabase : BaseDatabase<TextQuestDatabase, TextQuestData>
{
    public static TextQuestDatabase Instance
    {
        get
        {
            if (instance == null)
                instance = DataAssetManager.LoadOrCreateDataAsset<TextQuestDatabase>(AssetName);

            return instance;
        }
    }

    /// <summary>
    /// Linear scan that returns an empty list, not null, when no quest matches callId.
    /// </summary>
    public List<TextQuestData> GetTextQuestsForCall(string callId)
    {
        var list = new List<TextQuestData>();
        foreach (var item in Items)
        {
            if (item.CrimeId == callId)
                list.Add(item);
        }

        return list;
    }

    /// <summary>
    /// Same scan as GetTextQuestsForCall, but it stops at the first match without building a list.
    /// </summary>
    public bool HasTextQuestForCall(string callId)
    {
        foreach (var item in Items)
        {
            if (item.CrimeId == callId)
                return true;
        }

        return false;
    }

    /// <summary>
    /// When CensorSexualContent is set and an asset named id plus "_CEN" exists, that name is
    /// returned; otherwise id itself. For example, "Q1" becomes "Q1_CEN" only if that asset exists.
    /// </summary>
    public static string GetQuestImagePath(string id)
    {
        var standartPath = id;
        if (BuildInfo.Instance.CensorSexualContent)
        {
            var censoredPath = standartPath + "_CEN";
            if (GameAssetBundleManager.HasAsset(AssetCategory.TextQuests, censoredPath))
                return censoredPath;
        }
        return standartPath;
    }

    public static Sprite GetQuestImage(string id)
    {
        return GameAssetBundleManager.Load<Sprite>(AssetCategory.TextQuests, GetQuestImagePath(id));
    }

    private const string AssetName = "TextQuestDatabase";
    private const string MenuName = "This is the Police/Data/TextQuest Database...";
    private static TextQuestDatabase instance;

    /// <summary>
    /// Each of the six outcomes, fail and success for options A, B and C, is logged as an error
    /// when its result has CopsDead but its injury is not Dead, or the reverse.
    /// </summary>
    protected override void DoPostProcess()
    {
        foreach (var item in Items)
        {
            if (item.OptionA.FailResult.Has(CrimeResults.CopsDead) != (item.OptionA.FailInjury == CrimeResultInjury.Dead))
                Debug.LogError("Error in OPTION A FAIL: " + item.Id);

            if (item.OptionB.FailResult.Has(CrimeResults.CopsDead) != (item.OptionB.FailInjury == CrimeResultInjury.Dead))
                Debug.LogError("Error in OPTION B FAIL: " + item.Id);

            if (item.OptionC.FailResult.Has(CrimeResults.CopsDead) != (item.OptionC.FailInjury == CrimeResultInjury.Dead))
                Debug.LogError("Error in OPTION C FAIL: " + item.Id);

            if (item.OptionA.SuccessResult.Has(CrimeResults.CopsDead) != (item.OptionA.SuccessInjury == CrimeResultInjury.Dead))
                Debug.LogError("Error in OPTION A SUCCESS: " + item.Id);

            if (item.OptionB.SuccessResult.Has(CrimeResults.CopsDead) != (item.OptionB.SuccessInjury == CrimeResultInjury.Dead))
                Debug.LogError("Error in OPTION B SUCCESS: " + item.Id);

            if (item.OptionC.SuccessResult.Has(CrimeResults.CopsDead) != (item.OptionC.SuccessInjury == CrimeResultInjury.Dead))
                Debug.LogError("Error in OPTION C SUCCESS: " + item.Id);
                
            // Checks ImageId rather than the censored path, so only the uncensored image must
            // exist.
            if(GameAssetBundleManager.HasAsset(AssetCategory.TextQuests, item.ImageId) == false)
                Debug.LogWarning("There is no image for text quest: " + item.Id);
        }
    }
}

[System.Serializable]
public class TextQuestData : BaseData
{
    public string CrimeId;
    public string ImageId;
    public TextQuestOptionData OptionA = new TextQuestOptionData();
    public TextQuestOptionData OptionB = new TextQuestOptionData();
    public TextQuestOptionData OptionC = new TextQuestOptionData();

    /// <summary>
    /// crime_id is required, because the direct index and cast read it without a fallback. Option
    /// keys use the prefixes "a", "b" and "c". A missing or empty image_id makes the image name
    /// equal the quest's Id.
    /// </summary>
    protected override void LoadFromJson(LitJson.JsonData data)
    {
        CrimeId = (string)data["crime_id"];
        OptionA.LoadFromJson(data, "a");
        OptionB.LoadFromJson(data, "b");
        OptionC.LoadFromJson(data, "c");

        data.TryGetValue("image_id", out ImageId);
        if (string.IsNullOrEmpty(ImageId))
            ImageId = Id;
    }
}

[System.Serializable]
public class TextQuestOptionData
{
    public Characteristics Characteristic;
    public bool Sniper;
    public TacticsItems Item;
    /// <summary>
    /// Set only when the success value names another quest; SuccessResult then keeps its default.
    /// </summary>
    public string SuccessQuestId;
    public CrimeResults SuccessResult;
    public CrimeResultInjury SuccessInjury;
    public string FailQuestId;
    public CrimeResults FailResult;
    public CrimeResultInjury FailInjury;

    /// <summary>
    /// Reads keys formed from prefix, such as "a_success", and absent keys leave field defaults. A
    /// characteristic of "Sniper" sets Sniper instead of parsing Characteristic. Success or fail
    /// values starting with "QUEST" are stored as the next quest id instead of being parsed as
    /// CrimeResults.
    /// </summary>
    public void LoadFromJson(LitJson.JsonData data, string prefix)
    {
        string csText;
        if (data.TryGetValue(prefix + "_characteristic", out csText))
        {
            if (csText == "Sniper")
                this.Sniper = true;
            else
                Characteristic = csText.Parse<Characteristics>();
        }

        string itemText;
        if (data.TryGetValue(prefix + "_item", out itemText))
        {
            Item = itemText.Parse<TacticsItems>();
        }

        string successText;
        if (data.TryGetValue(prefix + "_success", out successText))
        {
            if (successText.StartsWith("QUEST"))
                SuccessQuestId = successText;
            else
                SuccessResult = successText.Parse<CrimeResults>();
        }

        string successDamageText;
        if (data.TryGetValue(prefix + "_success_damage", out successDamageText))
        {
            SuccessInjury = successDamageText.Parse<CrimeResultInjury>();
        }

        string failText;
        if (data.TryGetValue(prefix + "_fail", out failText))
        {
            if (failText.StartsWith("QUEST"))
                FailQuestId = failText;
            else
                FailResult = failText.Parse<CrimeResults>();
        }

        string failDamageText;
        if (data.TryGetValue(prefix + "_fail_damage", out failDamageText))
        {
            FailInjury = failDamageText.Parse<CrimeResultInjury>();
        }
    }
}
