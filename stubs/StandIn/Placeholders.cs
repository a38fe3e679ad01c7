// Stand-in for a scene's wiring (Unity engine): fills the empty references of a built scene or prefab with blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Placeholders
    {
        /// <summary>How deep placeholders get placeholders of their own.</summary>
        private const int MaxDepth = 2;

        /// <summary>References that a prefab or scene sets to null: they stay empty, as in Unity.</summary>
        private static readonly ConditionalWeakTable<Component, HashSet<string>> keptEmpty = new ConditionalWeakTable<Component, HashSet<string>>();

        public static void KeepEmpty(Component component, string field)
        {
            keptEmpty.GetOrCreateValue(component).Add(field);
        }

        /// <summary>A copy keeps the references that its original keeps empty.</summary>
        internal static void CopyKeptEmpty(Component original, Component copy)
        {
            HashSet<string> fields;
            if (keptEmpty.TryGetValue(original, out fields))
            {
                keptEmpty.GetOrCreateValue(copy).UnionWith(fields);
            }
        }

        public static bool IsKeptEmpty(Component component, string field)
        {
            HashSet<string> fields;
            return keptEmpty.TryGetValue(component, out fields) && fields.Contains(field);
        }

        public static void Fill(GameObject root)
        {
            Fill(root, 0);
        }

        private static void Fill(GameObject root, int depth)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>(true))
            {
                FillComponent(c, depth);
            }
        }

        /// <summary>The game's kept references, and those a stand-in marks [SerializeField] as a scene's wiring.</summary>
        private static void FillComponent(Component component, int depth)
        {
            FieldInfo[] arrays = Serialization.Fields(component.GetType())
                .Where(f => !Serialization.IsEngineType(f.DeclaringType) && f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                .ToArray();
            foreach (FieldInfo f in arrays)
            {
                // An array of references the scene would hold gets a placeholder in each empty slot, and one slot if it has none.
                Array array = (Array)f.GetValue(component) ?? Array.CreateInstance(f.FieldType.GetElementType(), 1);
                for (int i = 0; i < array.Length; i++)
                {
                    if (array.GetValue(i) as Object == null)
                    {
                        array.SetValue(Create(f.FieldType.GetElementType(), f.Name, component.gameObject, depth), i);
                    }
                }
                f.SetValue(component, array);
            }
            Serialization.FillEmpty(component);
            foreach (FieldInfo f in Serialization.Fields(component.GetType()))
            {
                if (!typeof(Object).IsAssignableFrom(f.FieldType) || IsKeptEmpty(component, f.Name)
                    || (Serialization.IsEngineType(f.DeclaringType) && !f.IsDefined(typeof(SerializeField), true)))
                {
                    continue;
                }
                Object current = f.GetValue(component) as Object;
                if (current != null)
                {
                    continue;
                }
                Object placeholder = Owner(component, f.FieldType) ?? Create(f.FieldType, f.Name, component.gameObject, depth);
                if (placeholder != null)
                {
                    f.SetValue(component, placeholder);
                }
            }
        }

        /// <summary>A reference back to a game component that holds this one (as a placeholder refers to its owner) gets that owner.</summary>
        private static Component Owner(Component component, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type) || Serialization.IsEngineType(type))
            {
                return null;
            }
            for (Transform t = component.transform.parent; t != null; t = t.parent)
            {
                Component owner = t.GetComponent(type);
                if (owner != null)
                {
                    return owner;
                }
            }
            return null;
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
                if (depth >= (Serialization.IsEngineType(type) ? MaxDepth + 2 : MaxDepth))
                {
                    return null;
                }
                GameObject child;
                if (name.Contains("Template") || name.Contains("Prefab"))
                {
                    // A template or prefab is a prefab asset: it waits outside the scene, and its copies are live.
                    child = Prefab(name, owner.transform is RectTransform);
                }
                else
                {
                    child = new GameObject(name, owner.isAsset);
                    if (owner.transform is RectTransform)
                    {
                        // A UI object's parts are UI objects.
                        child.AddComponent<RectTransform>();
                    }
                    child.transform.SetParent(owner.transform, false);
                }
                if (type == typeof(GameObject))
                {
                    return child;
                }
                Component c = child.AddComponent(type);
                if (c is Renderer renderer)
                {
                    // A scene's renderer holds a material.
                    renderer.sharedMaterial = (Material)Blank(typeof(Material), name);
                }
                Fill(child, depth + 1);
                return c;
            }
            return Blank(type, name);
        }

        /// <summary>A prefab asset, as a scene or a prefab refers to one: active, in no scene, never run; Instantiate makes live copies.</summary>
        public static GameObject Prefab(string name, bool ui)
        {
            GameObject prefab = new GameObject(name, true);
            if (ui)
            {
                prefab.AddComponent<RectTransform>();
            }
            return prefab;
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
