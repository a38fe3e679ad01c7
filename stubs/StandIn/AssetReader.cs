// Stand-in for Unity's asset deserialization (Unity engine): builds scriptable objects and prefabs from a bundle's JSON entries.
//
// An entry "Name.json" holds either a scriptable object, {"$type": "ClassName", "field": value, ...}, with its kept
// fields (enums by name, vectors and colours as objects, references to art by name), or a prefab,
// {"$prefab": {"name": "...", "active": true, "components": [{"$type": "ClassName", ...}], "children": [...]}},
// where a field naming a component or object takes the child at that path ("" for the root), else the prefab of that name in
// the same bundle (its component of that type), and a field naming another asset (an animator controller ...) takes the asset
// of that name in the same bundle when the bundle holds it as JSON (so does a scriptable object's field naming another one);
// a reference set to null stays empty (no placeholder).
// Any other entry is art: loading it gives a blank placeholder of the requested type with the entry's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class AssetReader
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        /// <summary>While a bundle's entry is read: finds another of its JSON assets by name, or null.</summary>
        [ThreadStatic] private static Func<string, Type, Object> bundleAsset;

        /// <summary>Art and other assets that the stand-in only holds by name.</summary>
        public static bool IsArt(Type type)
        {
            return typeof(Object).IsAssignableFrom(type) && type != typeof(Object) && type != typeof(GameObject)
                && !typeof(Component).IsAssignableFrom(type) && Serialization.IsEngineType(type);
        }

        /// <summary>Matches a full path (with or without extension, with or without the Assets/AssetBundles/Category/ prefix) or a file name, without case.</summary>
        public static string FindEntry(IEnumerable<string> entries, string assetName)
        {
            string wanted = Strip(assetName);
            string[] all = entries.Where(e => !e.EndsWith("/")).ToArray();
            string found = all.FirstOrDefault(e => string.Equals(Strip(e), wanted, StringComparison.OrdinalIgnoreCase));
            if (found == null && wanted.StartsWith("Assets/AssetBundles/", StringComparison.OrdinalIgnoreCase))
            {
                string inBundle = wanted.Substring(wanted.IndexOf('/', "Assets/AssetBundles/".Length) + 1);
                found = all.FirstOrDefault(e => string.Equals(Strip(e), inBundle, StringComparison.OrdinalIgnoreCase));
            }
            if (found == null && !wanted.Contains("/"))
            {
                found = all.FirstOrDefault(e => string.Equals(Path.GetFileName(Strip(e)), wanted, StringComparison.OrdinalIgnoreCase));
            }
            return found;
        }

        private static string Strip(string path)
        {
            string ext = Path.GetExtension(path);
            return ext.Length > 0 && ext.Length <= 8 && !ext.Contains(" ") ? path.Substring(0, path.Length - ext.Length) : path;
        }

        public static Object Read(string entry, byte[] content, Type requested, Func<string, Type, Object> inBundle = null)
        {
            Func<string, Type, Object> outer = bundleAsset;
            bundleAsset = inBundle;
            try
            {
                return ReadEntry(entry, content, requested);
            }
            finally
            {
                bundleAsset = outer;
            }
        }

        private static Object ReadEntry(string entry, byte[] content, Type requested)
        {
            string assetName = Path.GetFileNameWithoutExtension(entry);
            if (!entry.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                Type type = IsArt(requested) ? requested : typeof(Object);
                return type == typeof(Object) ? null : Placeholders.Blank(type, assetName);
            }
            using (JsonDocument doc = JsonDocument.Parse(content, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                JsonElement root = doc.RootElement;
                JsonElement prefab;
                if (root.TryGetProperty("$prefab", out prefab))
                {
                    GameObject go = BuildPrefab(prefab, assetName);
                    return requested == typeof(GameObject) || requested == typeof(Object) ? go : go.GetComponent(requested);
                }
                Type soType = FindType(root.GetProperty("$type").GetString());
                Object asset = (Object)Activator.CreateInstance(soType, true);
                asset.name = assetName;
                Populate(asset, root, null);
                Serialization.FillEmpty(asset);
                (asset as ScriptableObject)?.Enable();
                return asset;
            }
        }

        public static bool IsPrefab(byte[] json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
            {
                return doc.RootElement.ValueKind == JsonValueKind.Object && doc.RootElement.TryGetProperty("$prefab", out _);
            }
        }

        /// <summary>An asset read straight from a bundle file (relative to StreamingAssets/AssetBundles), as a scene refers to one.</summary>
        public static Object ReadFromBundle(string bundle, string assetName, Type type)
        {
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(Application.streamingAssetsPath, "AssetBundles", bundle)))
            {
                string entry = FindEntry(zip.Entries.Select(e => e.FullName), assetName);
                using (MemoryStream content = new MemoryStream())
                {
                    zip.GetEntry(entry).Open().CopyTo(content);
                    return Read(entry, content.ToArray(), type);
                }
            }
        }

        public static Type FindType(string name)
        {
            Type type;
            if (!types.TryGetValue(name, out type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                    .Where(t => t.FullName == name || t.Name == name)
                    .OrderBy(t => t.FullName == name ? 0 : 1)
                    .FirstOrDefault();
                if (type == null)
                {
                    throw new InvalidDataException("No class named " + name);
                }
                types[name] = type;
            }
            return type;
        }

        private static GameObject BuildPrefab(JsonElement root, string assetName)
        {
            List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
            GameObject go = BuildNode(root, assetName, pending);
            foreach (KeyValuePair<Component, JsonElement> p in pending)
            {
                Populate(p.Key, p.Value, go.transform);
            }
            Placeholders.Fill(go);
            return go;
        }

        private static GameObject BuildNode(JsonElement node, string defaultName, List<KeyValuePair<Component, JsonElement>> pending)
        {
            JsonElement value;
            string name = node.TryGetProperty("name", out value) ? value.GetString() : defaultName;
            GameObject go = new GameObject(name, true);
            if (node.TryGetProperty("rect", out value) && value.GetBoolean())
            {
                go.AddComponent<RectTransform>();
            }
            if (node.TryGetProperty("components", out value))
            {
                foreach (JsonElement c in value.EnumerateArray())
                {
                    Component component = go.AddComponent(FindType(c.GetProperty("$type").GetString()));
                    pending.Add(new KeyValuePair<Component, JsonElement>(component, c));
                }
            }
            if (node.TryGetProperty("children", out value))
            {
                foreach (JsonElement child in value.EnumerateArray())
                {
                    BuildNode(child, "GameObject", pending).transform.SetParent(go.transform, false);
                }
            }
            if (node.TryGetProperty("active", out value) && !value.GetBoolean())
            {
                go.SetActive(false);
            }
            return go;
        }

        /// <summary>Sets the kept fields named in the JSON object; fields it doesn't name keep their values.</summary>
        public static void Populate(object target, JsonElement json, Transform prefabRoot)
        {
            Type type = target.GetType();
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (property.Name.StartsWith("$"))
                {
                    continue;
                }
                FieldInfo field = Serialization.Fields(type).FirstOrDefault(f => f.Name == property.Name)
                    ?? FindBackingField(type, property.Name);
                if (field == null)
                {
                    PropertyInfo prop = type.GetProperty(property.Name, BindingFlags.Instance | BindingFlags.Public);
                    if (prop != null && prop.CanWrite)
                    {
                        prop.SetValue(target, Convert(property.Value, prop.PropertyType, prefabRoot));
                        continue;
                    }
                    throw new InvalidDataException(type.Name + " has no field " + property.Name);
                }
                field.SetValue(target, Convert(property.Value, field.FieldType, prefabRoot));
                if (property.Value.ValueKind == JsonValueKind.Null && target is Component component && typeof(Object).IsAssignableFrom(field.FieldType))
                {
                    Placeholders.KeepEmpty(component, field.Name);
                }
            }
        }

        private static FieldInfo FindBackingField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField("<" + name + ">k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            return null;
        }

        private static object Convert(JsonElement json, Type type, Transform prefabRoot)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            }
            if (type.IsEnum)
            {
                return json.ValueKind == JsonValueKind.Number
                    ? Enum.ToObject(type, json.GetInt64())
                    : Enum.Parse(type, json.GetString().Replace("|", ","), true);
            }
            if (type == typeof(bool))
            {
                return json.GetBoolean();
            }
            if (type.IsPrimitive)
            {
                return System.Convert.ChangeType(json.GetDouble(), type);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                JsonElement[] items = json.EnumerateArray().ToArray();
                Array array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Convert(items[i], element, prefabRoot), i);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in json.EnumerateArray())
                {
                    list.Add(Convert(item, element, prefabRoot));
                }
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(json.GetString(), type, prefabRoot);
            }
            object value = Activator.CreateInstance(type, true);
            if (!type.IsValueType)
            {
                Serialization.FillEmpty(value);
            }
            PopulateValue(ref value, json, prefabRoot);
            return value;
        }

        private static void PopulateValue(ref object value, JsonElement json, Transform prefabRoot)
        {
            Type type = value.GetType();
            foreach (JsonProperty property in json.EnumerateObject())
            {
                FieldInfo field = type.GetField(property.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?? FindBackingField(type, property.Name);
                if (field == null)
                {
                    throw new InvalidDataException(type.Name + " has no field " + property.Name);
                }
                field.SetValue(value, Convert(property.Value, field.FieldType, prefabRoot));
            }
        }

        /// <summary>In a prefab, a path to a child ("" is the root) or an asset of the same bundle (another prefab too); in a prefab or a scriptable object, a scriptable object of the same bundle; otherwise a blank asset of that name.</summary>
        private static Object Reference(string name, Type type, Transform prefabRoot)
        {
            if (prefabRoot != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                Transform t = name.Length == 0 ? prefabRoot : prefabRoot.Find(name);
                Object other = t == null && bundleAsset != null ? bundleAsset(name, type) : null;
                if (other != null)
                {
                    return other;
                }
                if (t == null)
                {
                    throw new InvalidDataException("No child " + name + " in " + prefabRoot.name);
                }
                return type == typeof(GameObject) ? (Object)t.gameObject : t.GetComponent(type);
            }
            Object asset = bundleAsset != null && (prefabRoot != null || typeof(ScriptableObject).IsAssignableFrom(type)) ? bundleAsset(name, type) : null;
            return asset ?? Placeholders.Blank(type, name);
        }
    }
}
