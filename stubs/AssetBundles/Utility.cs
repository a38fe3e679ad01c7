// Stand-in for AssetBundles.Utility of Unity's AssetBundle Manager sample: the platform folder name of editor bundles.
using UnityEngine;

namespace AssetBundles
{
    public static class Utility
    {
        public static string GetEditorPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                    return "StandaloneWindows";
                case RuntimePlatform.OSXPlayer:
                    return "StandaloneOSX";
                default:
                    return "StandaloneLinux64";
            }
        }
    }
}
