// Stand-in for the animator wiring of the game's Unity scenes (Unity player): a scene's Animators get the controller the scene gave them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;

namespace Player
{
    public static class SceneAnimators
    {
        /// <summary>
        /// Component class (or a base class), the field in which it keeps the Animator it drives ("" when it looks the
        /// Animator up itself), the controller asset in the ui bundle; a controller name starting with '~' plays on
        /// unscaled time. The first row that fits a component counts.
        /// </summary>
        private static readonly string[][] Controllers =
        {
            new[] { "ScreenFade", "", "~ScreenFadeController" },
            new[] { "InvestigationClueWindow", "Animator", "InvestigationClueWindowController" },
            new[] { "EmployeeInfoWindow", "Animator", "EmployeeInfoWindowController" },
            new[] { "BaseWindow", "Animator", "WindowController" },
            new[] { "DayCounter", "Animator", "DayCounterController" },
            new[] { "MoneyInTopPanel", "Animator", "MoneyInTopPanelController" },
            new[] { "RadioRoom", "", "RadioRoomController" },
            new[] { "VinylPlayer", "Animator", "VinylPlayerController" },
            new[] { "CardList", "Animator", "CardListController" },
            new[] { "ResourceCard", "Animator", "ResourceCardController" },
            new[] { "BlackJackCard", "Animator", "BlackJackCardController" },
            new[] { "TacticsBanner", "Animator", "TacticsBannerController" },
            new[] { "UnitMarker", "", "UnitMarkerController" },
            new[] { "FriendList", "ListAnimator", "FriendListController" },
            new[] { "InvestigationAssignedCopCard", "SlidingAnimator", "SlideController" },
        };

        private static readonly Dictionary<string, RuntimeAnimatorController> loaded = new Dictionary<string, RuntimeAnimatorController>();

        /// <summary>
        /// The Animator a listed component drives sits on the component's own object, as its animation events need (one
        /// is added when the object has none, and the component's field points at it); it gets the listed controller
        /// when it has none yet.
        /// </summary>
        public static void Wire(GameObject root)
        {
            foreach (Component component in root.GetComponentsInChildren<Component>(true))
            {
                string[] row = Controllers.FirstOrDefault(r => IsA(component.GetType(), r[0]));
                if (row == null)
                {
                    continue;
                }
                Animator animator = component.GetComponent<Animator>() ?? component.gameObject.AddComponent<Animator>();
                FieldInfo field = Serialization.Fields(component.GetType()).FirstOrDefault(f => f.Name == row[1]);
                if (field != null && !(field.GetValue(component) is Animator wired && wired.runtimeAnimatorController != null))
                {
                    field.SetValue(component, animator);
                }
                if (animator.runtimeAnimatorController != null)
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

        /// <summary>Read from the ui bundle file's entry of that name, once.</summary>
        private static RuntimeAnimatorController Load(string name)
        {
            RuntimeAnimatorController controller;
            if (!loaded.TryGetValue(name, out controller))
            {
                controller = (RuntimeAnimatorController)AssetReader.ReadFromBundle("ui", name, typeof(RuntimeAnimatorController));
                loaded[name] = controller;
            }
            return controller;
        }
    }
}
