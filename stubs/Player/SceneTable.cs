// Stand-in for the game's Unity scenes (Unity player): each scene in the build order, with its root objects and their components.
using System;
using System.Linq;
using StandIn;
using UnityEngine;

namespace Player
{
    public static class SceneTable
    {
        /// <summary>Scene name, then its root objects: each a list of component class names; a name after '>' is an inactive child.</summary>
        private static readonly string[][][] Table =
        {
            new[]
            {
                new[] { "Startup" },
                new[] { "ManagersObject", ">InputManager", ">MusicManager", ">SoundEffectManager", ">ScreenFade", ">CustomCursor", ">VibrationManager", ">BugReportUploader" },
                new[] { "GameStartup" },
            },
            new[] { new[] { "SplashScreen" }, new[] { "GameSplashScreen" } },
            new[] { new[] { "MainMenu" }, new[] { "MainMenu" } },
        };

        public static void Install()
        {
            System.Reflection.Assembly.Load("Game");
            Engine.Scenes.Clear();
            foreach (string[][] scene in Table)
            {
                string[][] roots = scene.Skip(1).ToArray();
                Engine.Scenes.Add(new SceneDefinition(scene[0][0], () => Build(roots)));
            }
        }

        private static void Build(string[][] roots)
        {
            foreach (string[] root in roots)
            {
                GameObject go = new GameObject(root[0]);
                foreach (string name in root)
                {
                    if (name.StartsWith(">"))
                    {
                        GameObject child = new GameObject(name.Substring(1));
                        child.SetActive(false);
                        child.transform.SetParent(go.transform, false);
                        Add(child, name.Substring(1));
                    }
                    else
                    {
                        Add(go, name);
                    }
                }
            }
        }

        private static void Add(GameObject go, string className)
        {
            try
            {
                go.AddComponent(AssetReader.FindType(className));
            }
            catch (System.IO.InvalidDataException e)
            {
                Debug.LogWarning("The referenced script on " + go.name + " is missing: " + e.Message);
            }
        }
    }
}
