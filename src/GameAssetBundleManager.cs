/*
 * Opens and caches Unity AssetBundles in three groups: scene bundles keyed by lowercase scene
 * name, story-scene bundles keyed by id, and category bundles held in an array indexed by the
 * AssetCategory value. Synchronous loaders open a category bundle on first use and read the asset
 * straight from it. LoadAsync, LoadStorySceneAsync and LoadAllAssetsAsync start one operation and
 * store it in previousRequest, and they refuse to start another while that one runs;
 * WaitWhileLoading lets callers yield until loading settles. In the editor, paths point at the
 * project's AssetBundles folder under the editor platform name; in players, they point at
 * StreamingAssets/AssetBundles. Outside play mode, Load, LoadScriptableObject, LoadPrefab and
 * LoadAsync route to LoadInEditor.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using UnityEngine.SceneManagement;

// Loads AssetBundles
// Uses a single AssetBundleLoadAssetOperation at once
// Only one async operation can be active at a given moment
// Avoid calling LoadAssetBundle in favor of using LoadAssetBundleFromMemory so the .manifest file is not needed on builds
public static class GameAssetBundleManager {
   public const string ScenesFolder = "Scenes";

   /// <summary>
   /// Scene bundles opened by LoadSceneAsync, keyed by lowercase scene name; they stay loaded until
   /// UnloadAllSceneBundles runs.
   /// </summary>
   private static Dictionary<string, UnityEngine.AssetBundle> sceneBundles
      = new Dictionary<string, UnityEngine.AssetBundle>();

   /// <summary>
   /// Names are lowercase, the same form LoadSceneAsync and GetSceneAssetBundlePath use for cache
   /// keys and file names.
   /// </summary>
   public static readonly List<string> AssetBundleScenes = new List<string>() {
		"coldopen",
		"policestation",
        "spinachberserks",
		"tactics0001",
		"tactics0002",
		"tactics0003",
		"tactics0004",
		"tactics0005",
		"tactics0006",
		"tactics0007",
		"tieassault",
		"winternights",
		"woodsmen",
      "mapold"
	};

   // Currently active async operation
   private static AssetBundleLoadAssetOperation previousRequest = null;

   // Check if an async operation is active
   public static bool DoingAsyncLoad {
      get {
         // False before any request has been made and once the last one reports done, so a fresh
         // async load may begin.
         return previousRequest != null && previousRequest.IsDone() == false;
      }
   }

   // For testing purposes. This setting allows us load data from the Unity Editors simulated asset bundles
   public static bool SimulateAssetBundleInEditor {
      // Always false, and the setter discards its value, so among the editor checks below only the
      // !Application.isPlaying half can divert a call.
      get { return false; }
      set {
      }
   }

   // AssetBundle loaded into memory
   private static UnityEngine.AssetBundle[] loadedBundles = new UnityEngine.AssetBundle[28];
   /// <summary>
   /// Keyed by the id exactly as given, not lowercased, although GetStorySceneAssetBundlePath
   /// lowercases the id for the file name.
   /// </summary>
   private static Dictionary<string, UnityEngine.AssetBundle> storyAssetBundles = new Dictionary<string, UnityEngine.AssetBundle>();
	#region Scenes
	/// <summary>
	/// Opens and caches the scene's bundle once, then starts loading its scene. For example,
	/// "ColdOpen" becomes key "coldopen" and, in a player, file
	/// StreamingAssets/AssetBundles/Scenes/coldopen.
	/// </summary>
	public static AsyncOperation LoadSceneAsync(string sceneName) {
      sceneName = sceneName.ToLower();

      UnityEngine.AssetBundle sceneBundle;

      if (!sceneBundles.TryGetValue(sceneName, out sceneBundle)) {
         sceneBundle = UnityEngine.AssetBundle.LoadFromFile(GetSceneAssetBundlePath(sceneName));
         sceneBundles[sceneName] = sceneBundle;
      }

      // Only the first scene path in the bundle is loaded.
      string[] scenePaths = sceneBundle.GetAllScenePaths();
      return SceneManager.LoadSceneAsync(scenePaths[0]);
   }

   /// <summary>
   /// Unload(true) also destroys objects already loaded from each bundle, so call this only when
   /// none of those scenes' assets are still in use.
   /// </summary>
   public static void UnloadAllSceneBundles() {
      foreach (var pair in sceneBundles) {
         pair.Value.Unload(true);
      }

      sceneBundles.Clear();
   }
   
   private static string GetSceneAssetBundlePath(string sceneName) {
      string path;
      // Editor builds read from the project's working directory with backslashes turned into
      // slashes; players read from StreamingAssets.
      if (Application.isEditor) {
         path = System.Environment.CurrentDirectory.Replace("\\", "/") + "/AssetBundles/" + AssetBundles.Utility.GetEditorPlatformName() + "/Scenes";
      } else {
         path = Application.streamingAssetsPath + "/AssetBundles/Scenes";
      }

      return path + "/" + sceneName.ToLower();
   }

   /// <summary>
   /// Returns null if another async load is still running or the story bundle cannot be opened.
   /// Otherwise the operation is stored as the current request, which blocks further async loads
   /// until it is done.
   /// </summary>
   public static AssetBundleLoadAssetOperation LoadStorySceneAsync<T>(string id) where T : UnityEngine.Object {
      if (SimulateAssetBundleInEditor) {
         T asset = LoadStorySceneInEditor<T>(id);
         return new AssetBundleLoadAssetOperationSimulation(asset);
      }

      if (DoingAsyncLoad) {
         Debug.LogError("There is still a running async request!");
         return null;
      }

      UnityEngine.AssetBundle storyBundle = LoadStorySceneAssetBundle(id);

      if (storyBundle == null) {
         return null; 
      }

      AssetBundleLoadAssetAsyncOperation request = new AssetBundleLoadAssetAsyncOperation();
      request.LoadAssetAsync<T>(storyBundle, id);
      previousRequest = request;
      return previousRequest;
   }

   /// <summary>
   /// Unload(true) destroys the story bundle together with the assets taken from it; unknown ids
   /// are ignored.
   /// </summary>
   public static void UnloadStoryScene(string id) {
      if (SimulateAssetBundleInEditor) {
         return;
      }

      UnityEngine.AssetBundle storyBundle = null;
      if (storyAssetBundles.TryGetValue(id, out storyBundle)) {
         storyBundle.Unload(true);
         storyAssetBundles.Remove(id);
      }
   }

   #endregion

   #region AssetBundles

   // Load AssetBundle from memory if needed
   public static UnityEngine.AssetBundle LoadAssetBundle(AssetCategory category) {
      // The enum value indexes loadedBundles directly, so every AssetCategory value must fit
      // within the array's 28 slots. The file name is the member's name in lowercase.
      int index = (int)category;
      // The file is opened only on the first request; later calls reuse the cached bundle.
      if (loadedBundles[index] == null) {
         loadedBundles[index] = UnityEngine.AssetBundle.LoadFromFile(GetAssetBundlePath(category.ToString().ToLower()));
      }

      return loadedBundles[index];
   }

   // Unload an AssetBundle from memory
   public static void UnloadAssetBundle(AssetCategory category) {
      // Unloads with true, which destroys assets already taken from the bundle, and clears the
      // slot so the next load reopens the file.
      int index = (int)category;
      if (loadedBundles[index] != null) {
         loadedBundles[index].Unload(true);
         loadedBundles[index] = null;
      }
   }

   /// <summary>
   /// In play mode, opens the category bundle on demand and loads the asset of type T by name.
   /// </summary>
   public static T Load<T>(AssetCategory category, string path) where T : Object {
      if (!Application.isPlaying || SimulateAssetBundleInEditor) {
         return LoadInEditor<T>(category, path);
      }

      UnityEngine.AssetBundle bundle = LoadAssetBundle(category);
      return (T)bundle.LoadAsset<T>(path);
   }


   /// <summary>
   /// Unlike Load, this loads the asset untyped and converts it with as, so a mismatched type gives
   /// null instead of an exception.
   /// </summary>
   public static T LoadScriptableObject<T>(AssetCategory category, string path) where T : Object {
      if (!Application.isPlaying || SimulateAssetBundleInEditor) {
         return LoadInEditor<T>(category, path);
      }

      UnityEngine.AssetBundle bundle = LoadAssetBundle(category);
      Object obj = bundle.LoadAsset(path);
      return obj as T;
   }

   /// <summary>
   /// The asset must exist and be a GameObject; the component is read from the prefab asset itself,
   /// not from an instance.
   /// </summary>
   public static T LoadPrefab<T>(AssetCategory category, string path) where T : Component {
      if (!Application.isPlaying || SimulateAssetBundleInEditor) {
         return LoadInEditor<GameObject>(category, path).GetComponent<T>();
      }

      UnityEngine.AssetBundle bundle = LoadAssetBundle(category);
      GameObject prefab = bundle.LoadAsset(path) as GameObject;
      return prefab.GetComponent<T>();
   }
   
   /// <summary>
   /// Outside play mode, wraps the editor-loaded asset in a simulation operation. In play mode, it
   /// starts one tracked async load, or logs an error and returns null while another load is
   /// running.
   /// </summary>
   public static AssetBundleLoadAssetOperation LoadAsync<T>(AssetCategory category, string path) where T : UnityEngine.Object {
      if (!Application.isPlaying || SimulateAssetBundleInEditor) {
         return new AssetBundleLoadAssetOperationSimulation(LoadInEditor<T>(category, path));
      }

      if (DoingAsyncLoad) {
         Debug.LogError("There is still a running async request!");
         return null;
      }

      UnityEngine.AssetBundle bundle = LoadAssetBundle(category);
      AssetBundleLoadAssetAsyncOperation request = new AssetBundleLoadAssetAsyncOperation();
      request.LoadAssetAsync<T>(bundle, path);
      previousRequest = request;
      return previousRequest;
   }

   /// <summary>
   /// Has no editor path, so it returns null outside play mode. In play mode it loads every asset
   /// in the category bundle as the single tracked async operation.
   /// </summary>
   public static AssetBundleLoadAssetOperation LoadAllAssetsAsync(AssetCategory category) {
      if (!Application.isPlaying || SimulateAssetBundleInEditor) {
         return null;
      }

      if (DoingAsyncLoad) {
         Debug.LogError("There is still a running async request!");
         return null;
      }

      UnityEngine.AssetBundle bundle = LoadAssetBundle(category);
      AssetBundleLoadAllAssetsAsyncOperation request = new AssetBundleLoadAllAssetsAsyncOperation();
      request.LoadAllAssetsAsync(bundle);
      previousRequest = request;
      return previousRequest;
   }

   /// <summary>
   /// This loads the AssetBundle by getting the bytes from the given file. We need to do this since when building for some platforms bundle.manifest is not generated
   /// This allows loading in that scenario.
   /// However loading the AssetBundle in this way will not keep compressed in memory decompressing on assets loading, 
   /// the assets bundle are decompressed as a whole thus making your game using more memory.
   /// </summary>
   public static void LoadAssetBundleFromMemory(AssetCategory category) {
      if (!Application.isPlaying || SimulateAssetBundleInEditor) {
         return;
      }

      int index = (int)category;
      // Any loader that already opened this category fills the same slot, so the file is not read
      // again.
      if (loadedBundles[index] != null) {
         return;
      }
      
      UnityEngine.AssetBundle assetbundle;
      {
         byte[] assetBundleData = File.ReadAllBytes(GetAssetBundlePath(category.ToString().ToLower()));
         assetbundle = UnityEngine.AssetBundle.LoadFromMemory(assetBundleData);
      }

      loadedBundles[index] = assetbundle;
   }

   /// <summary>
   /// This loads the AssetBundle by getting the bytes from the given file. We need to do this since when building for some platforms bundle.manifest is not generated
   /// This allows loading in that scenario.
   /// However loading the AssetBundle in this way will not keep compressed in memory decompressing on assets loading, 
   /// the assets bundle are decompressed as a whole thus making your game using more memory.
   /// </summary>
   public static IEnumerator LoadAssetBundleFromMemoryAsync(AssetCategory category) {
      if (!Application.isPlaying || SimulateAssetBundleInEditor) {
         yield break;
      }

      int index = (int)category;
      if (loadedBundles[index] != null) {
         yield break;
      }

      // Reading the file is still synchronous; only creating the bundle runs asynchronously.
      byte[] assetBundleData = File.ReadAllBytes(GetAssetBundlePath(category.ToString().ToLower()));
      AssetBundleCreateRequest request = UnityEngine.AssetBundle.LoadFromMemoryAsync(assetBundleData);
      // The coroutine resumes once the bundle has been created from the bytes.
      yield return request;
      UnityEngine.AssetBundle assetbundle = request.assetBundle;

      loadedBundles[index] = assetbundle;
   }

   /// <summary>
   /// Opens the category bundle if needed, so checking for an asset also leaves the bundle loaded.
   /// </summary>
   public static bool HasAsset(AssetCategory category, string path) {
      UnityEngine.AssetBundle bundle = LoadAssetBundle(category);
      return bundle.Contains(path);
   }

   /// <summary>
   /// Checks only that the file exists on disk, using the same lowercased path as the category
   /// loaders; the bundle is not opened.
   /// </summary>
   public static bool AssetBundleExists(string assetbundleName) {
      if(SimulateAssetBundleInEditor) { return true; } 
      string assetbundlePath = GetAssetBundlePath(assetbundleName.ToLower());
      return File.Exists(assetbundlePath);
   }
   #endregion

   #region Utilities
   /// <summary>
   /// Returns a coroutine, run through CoroutineScheduler, that callers can yield on until no async
   /// load is active.
   /// </summary>
   public static Coroutine WaitWhileLoading() {
      return CoroutineScheduler.RunCoroutine(WaitWhileLoadingCoroutine());
   }

   private static IEnumerator WaitWhileLoadingCoroutine() {
      while (DoingAsyncLoad) {
         yield return null;
      }
      // After the first wait, one extra frame passes and the check repeats, so a load started
      // right after the previous one finished is also waited for.
      yield return null;
      while (DoingAsyncLoad) {
         yield return null;
      }
   }


   static string GetAssetBundlePath(string assetBundleName) {
      string path;
      if (Application.isEditor) {
         path = System.Environment.CurrentDirectory.Replace("\\", "/") + "/AssetBundles/" + AssetBundles.Utility.GetEditorPlatformName();
      } else {
         path = Application.streamingAssetsPath + "/AssetBundles";
      }
      return path + "/" + assetBundleName;
   }

   /// <summary>
   /// Only bundles that opened are cached; a null result is not stored, so the next call tries the
   /// file again.
   /// </summary>
   private static UnityEngine.AssetBundle LoadStorySceneAssetBundle(string id) {
      UnityEngine.AssetBundle re = null;
      if (!storyAssetBundles.TryGetValue(id, out re)) {
         re = UnityEngine.AssetBundle.LoadFromFile(GetStorySceneAssetBundlePath(id));
         if (re != null) {
            storyAssetBundles[id] = re;
         }
      }

      return re;
   }

   static string GetStorySceneAssetBundlePath(string id) {
      string path;
      if (Application.isEditor) {
         path = System.Environment.CurrentDirectory.Replace("\\", "/") + "/AssetBundles/" + AssetBundles.Utility.GetEditorPlatformName() + "/StoryScenes";
      } else {
         path = Application.streamingAssetsPath + "/AssetBundles/StoryScenes";
      }

      return path + "/" + id.ToLower();
   }

   /// <summary>
   /// Paths with no slash pass through unchanged. Others become a full project path: with type
   /// Sprite, "units/knight" becomes "Assets/AssetBundles/&lt;category&gt;/units/knight.png". A
   /// null type means a prefab, and any other type gets ".asset".
   /// </summary>
   private static string FixPath(string path, AssetCategory category, System.Type type) {
      // do not apply complete path for legacy entries
      if (!path.Contains("/")) {
         return path;
      }

      string extention = ".asset";
      if (type != null) {
         if (type == typeof(Sprite)) {
            extention = ".png";
         } else if (type == typeof(AudioClip)) {
            extention = ".wav";
         }
      } else {
         extention = ".prefab";
      }

      path = "Assets/AssetBundles/" + category + "/" + path + extention;

      return path;
   }

   /// <summary>
   /// Returns default(T), which is null for these reference types, for every input.
   /// </summary>
   public static T LoadInEditor<T>(AssetCategory category, string path) where T : UnityEngine.Object {
      return default(T);
   }

   /// <summary>
   /// Returns null for every id, so the simulation operation built from it carries no asset.
   /// </summary>
   public static T LoadStorySceneInEditor<T>(string id) where T : UnityEngine.Object {
      return default(T);
   }

   /// <summary>
   /// Splits at the first slash only, so "X/sub/name" gives path "sub/name" and category X. The
   /// leading part must match an AssetCategory member name with exact case, and a path with no
   /// slash throws.
   /// </summary>
   public static AssetCategory ParseFullPath(string fullPath, out string path) {
      string[] pathParts = fullPath.Split(new char[]{ '/' }, 2);
      if(pathParts.Length < 2) {
         throw new System.Exception("Invalid path to parse: " + fullPath);
      }

      path = pathParts[1];
      AssetCategory category = (AssetCategory)System.Enum.Parse(typeof(AssetCategory), pathParts[0]);
      return category;
   }
   #endregion

}
