// Stand-in for a scene's wiring (Unity engine): fills the empty references of a built scene or prefab with blank placeholders.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Placeholders
    {
        /// <summary>How deep placeholders get placeholders of their own.</summary>
        private const int MaxDepth = 2;

        public static void Fill(GameObject root)
        {
            Fill(root, 0);
        }

        private static void Fill(GameObject root, int depth)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
            {
                if (!Serialization.IsEngineType(c.GetType()))
                {
                    FillComponent(c, depth);
                }
            }
        }

        private static void FillComponent(Component component, int depth)
        {
            Serialization.FillEmpty(component);
            foreach (FieldInfo f in Serialization.Fields(component.GetType()))
            {
                if (Serialization.IsEngineType(f.DeclaringType) || !typeof(Object).IsAssignableFrom(f.FieldType))
                {
                    continue;
                }
                Object current = f.GetValue(component) as Object;
                if (current != null)
                {
                    continue;
                }
                Object placeholder = Create(f.FieldType, f.Name, component.gameObject, depth);
                if (placeholder != null)
                {
                    f.SetValue(component, placeholder);
                }
            }
        }

        /// <summary>A new child object holding the component, or a blank asset of that type.</summary>
        public static Object Create(Type type, string name, GameObject owner, int depth)
        {
            if (type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
            {
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (depth >= MaxDepth && !Serialization.IsEngineType(type))
                {
                    return null;
                }
                GameObject child = new GameObject(name, owner.isAsset);
                child.transform.SetParent(owner.transform, false);
                if (type == typeof(GameObject))
                {
                    return child;
                }
                Component c = child.AddComponent(type);
                if (c is Canvas canvas)
                {
                    // The game's canvases render through a camera: the cursors map the mouse through it.
                    canvas.worldCamera = child.AddComponent<Camera>();
                }
                if (!Serialization.IsEngineType(type))
                {
                    Fill(child, depth + 1);
                }
                return c;
            }
            return Blank(type, name);
        }

        /// <summary>A blank asset (sprite, clip, material, scriptable object ...) with the requested name.</summary>
        public static Object Blank(Type type, string name)
        {
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }
    }
}
