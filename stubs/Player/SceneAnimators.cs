// Stand-in for the animator wiring of the game's Unity scenes (Unity player): a scene's Animators get the controller the scene gave them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Player
{
    public static class SceneAnimators
    {
        /// <summary>
        /// Component class (or a base class), the field in which it keeps the Animator it drives ("" for the Animator on its
        /// own object), the controller asset in the ui bundle; a controller name starting with '~' plays on unscaled time.
        /// </summary>
        private static readonly string[][] Controllers =
        {
            new[] { "ScreenFade", "", "~ScreenFadeController" },
            new[] { "BaseWindow", "Animator", "WindowController" },
        };

        private static readonly Dictionary<string, RuntimeAnimatorController> loaded = new Dictionary<string, RuntimeAnimatorController>();
        private static AssetBundle bundle;

        /// <summary>Gives the Animator that each listed component under root drives, when it has no controller yet, the listed one.</summary>
        public static void Wire(GameObject root)
        {
            foreach (Component component in root.GetComponentsInChildren<Component>(true))
            {
                string[] row = Controllers.FirstOrDefault(r => IsA(component.GetType(), r[0]));
                if (row == null)
                {
                    continue;
                }
                FieldInfo field = row[1].Length == 0 ? null : Serialization.Fields(component.GetType()).FirstOrDefault(f => f.Name == row[1]);
                Animator animator = (field == null ? null : field.GetValue(component) as Animator) ?? component.GetComponent<Animator>();
                if (animator == null || animator.runtimeAnimatorController != null)
                {
                    continue;
                }
                animator.runtimeAnimatorController = Load(row[2].TrimStart('~'));
                if (row[2].StartsWith("~"))
                {
                    animator.updateMode = AnimatorUpdateMode.UnscaledTime;
                }
            }
        }

        private static bool IsA(Type type, string className)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.Name == className || (t.IsGenericType && t.Name.StartsWith(className + "`")))
                {
                    return true;
                }
            }
            return false;
        }

        private static RuntimeAnimatorController Load(string name)
        {
            RuntimeAnimatorController controller;
            if (!loaded.TryGetValue(name, out controller))
            {
                if (bundle == null)
                {
                    bundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "AssetBundles", "ui"));
                }
                controller = bundle == null ? null : bundle.LoadAsset<RuntimeAnimatorController>(name);
                loaded[name] = controller;
            }
            return controller;
        }
    }
}
