using UnityEngine;

/// <summary>
/// Flags and version of this build, an asset in the Data bundle. It is loaded on first use, so it
/// exists for any caller, including objects that read it when they wake.
/// </summary>
public class BuildInfo : ScriptableObject
{
    private const string AssetName = "BuildInfo";
    private static BuildInfo instance;

    public string VersionNumber;
    public bool ShowIntro;
    public bool ShowBetaOverlay;
    public bool CensorSexualContent;
    public bool MacAppStore;

    public static BuildInfo Instance
    {
        get
        {
            if (instance == null) instance = DataAssetManager.LoadOrCreateDataAsset<BuildInfo>(AssetName);
            return instance;
        }
    }
}
