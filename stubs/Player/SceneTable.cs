// Stand-in for the game's Unity scenes (Unity player): each scene in the build order, with its root objects and their components.
using System;
using System.Linq;
using StandIn;
using UnityEngine;

namespace Player
{
    public static class SceneTable
    {
        /// <summary>
        /// Scene name, then its root objects: each a list of component class names. An entry starting with '>' is an
        /// inactive child; '+' joins the components of one object.
        /// </summary>
        private static readonly string[][][] Table =
        {
            new[]
            {
                new[] { "Startup" },
                new[] { "ManagersObject", ">InputManager", ">MusicManager", ">SoundEffectManager", ">ScreenFade+Animator", ">CustomCursor", ">EventSystem+RewiredStandaloneInputModule", ">VibrationManager", ">BugReportUploader" },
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
                    GameObject target = go;
                    if (name.StartsWith(">"))
                    {
                        target = new GameObject(name.Substring(1).Split('+')[0]);
                        target.SetActive(false);
                        target.transform.SetParent(go.transform, false);
                    }
                    foreach (string className in name.TrimStart('>').Split('+'))
                    {
                        Add(target, className);
                    }
                }
                Placeholders.Fill(go);
                SceneAnimators.Wire(go);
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
