// Stand-in for UnityEngine.AssetBundle (Unity engine): a bundle file is a zip archive, one entry per asset (see StandIn.AssetReader).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        [NonSerialized] private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        [NonSerialized] private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle(byte[] data, string bundleName)
        {
            name = bundleName;
            using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                foreach (ZipArchiveEntry entry in zip.Entries.Where(e => e.Length > 0 || !e.FullName.EndsWith("/")))
                {
                    using (MemoryStream content = new MemoryStream())
                    {
                        entry.Open().CopyTo(content);
                        entries[entry.FullName.Replace('\\', '/')] = content.ToArray();
                    }
                }
            }
            string[] names = entries.Keys.Select(System.IO.Path.GetFileNameWithoutExtension).ToArray();
            Engine.Trace("Loaded asset bundle " + bundleName + " (" + names.Length + " assets: " + string.Join(", ", names.Take(4)) + (names.Length > 4 ? ", ..." : "") + ")");
        }

        /// <summary>Null when the file is missing or not a bundle, as in Unity.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return LoadFromMemory(File.ReadAllBytes(path), Path.GetFileName(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return LoadFromMemory(binary, "from memory");
        }

        private static AssetBundle LoadFromMemory(byte[] binary, string bundleName)
        {
            try
            {
                return new AssetBundle(binary, bundleName);
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle '" + bundleName + "'.");
                return null;
            }
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            Engine.NextFrame(request, () => request.assetBundle = LoadFromMemory(binary));
            return request;
        }

        private string Find(string assetName)
        {
            return AssetReader.FindEntry(entries.Keys, assetName);
        }

        public bool Contains(string assetName)
        {
            return Find(assetName) != null;
        }

        public string[] GetAllScenePaths()
        {
            return entries.Keys.Where(k => k.EndsWith(".unity", StringComparison.OrdinalIgnoreCase)).ToArray();
        }

        public Object LoadAsset(string assetName)
        {
            return LoadAsset(assetName, typeof(Object));
        }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            return LoadAsset(assetName, typeof(T)) as T;
        }

        public Object LoadAsset(string assetName, Type type)
        {
            string entry = Find(assetName);
            if (entry == null)
            {
                // For an art type, a name the bundle lacks yields a blank placeholder here; Unity
                // returns null for any asset the bundle does not hold.
                return AssetReader.IsArt(type) ? Placeholders.Blank(type, Path.GetFileNameWithoutExtension(assetName)) : null;
            }
            string key = entry + ":" + (entry.EndsWith(".json") ? "" : type.Name);
            Object asset;
            if (!loaded.TryGetValue(key, out asset) || asset == null)
            {
                asset = AssetReader.Read(entry, entries[entry], type, InBundle);
                loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>Another asset of this bundle that a prefab names, when the bundle holds it as JSON (not art); a prefab as its object or its component of that type.</summary>
        private Object InBundle(string assetName, Type type)
        {
            string entry = Find(assetName);
            if (entry != null && entry.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && AssetReader.IsPrefab(entries[entry])
                && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                GameObject prefab = LoadAsset(assetName, typeof(GameObject)) as GameObject;
                return type == typeof(GameObject) || prefab == null ? prefab : prefab.GetComponent(type);
            }
            bool data = entry != null && entry.EndsWith(".json", StringComparison.OrdinalIgnoreCase) && !AssetReader.IsPrefab(entries[entry]);
            Object asset = data ? LoadAsset(assetName, type) : null;
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            AssetBundleRequest request = new AssetBundleRequest();
            Engine.NextFrame(request, () => request.asset = LoadAsset(name, typeof(T)));
            return request;
        }

        public Object[] LoadAllAssets()
        {
            return entries.Keys.Where(k => !k.EndsWith(".unity")).Select(k => LoadAsset(k)).Where(a => a != null).ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            AssetBundleRequest request = new AssetBundleRequest();
            Engine.NextFrame(request, () =>
            {
                request.allAssets = LoadAllAssets();
                request.asset = request.allAssets.FirstOrDefault();
            });
            return request;
        }

        /// <summary>With true, the assets loaded from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    if (asset != null)
                    {
                        Engine.DestroyNow(asset);
                    }
                }
            }
            loaded.Clear();
            destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
        public Object[] allAssets { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
