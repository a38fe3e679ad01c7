/*
 * Base for story scenes with one static instance per subclass. Show loads the prefab from an asset
 * bundle category, instantiates it inactive and runs it behind a screen fade. The steps are:
 * register, fade out, activate, hide other canvases and take focus, fade in, the subclass's
 * ShowCoroutine, fade out while StopCoroutine runs, then CleanUp and Finish, which release focus,
 * destroy the object, unload the bundle and invoke the callback. IsVisible and instance are
 * separate for each subclass because T is part of the generic type.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class GenericStoryScene<T> : BaseStoryScene where T : GenericStoryScene<T>
{
    [SerializeField] private Canvas Canvas;

    private static T instance;

    public static bool IsVisible { get; private set; }

    private AssetCategory assetCategory;
    private FullScreenCanvasManager canvasManager = new FullScreenCanvasManager();

    public static void Show(AssetCategory assetCategory, Action callback)
    {
        IsVisible = true;

        T instancePrefab = GameAssetBundleManager.LoadPrefab<T>(assetCategory, typeof(T).Name);
        instance = Instantiate(instancePrefab);
        // Kept inactive so its scripts don't run until ShowScene's fade has covered the screen.
        instance.gameObject.SetActive(false);

        instance.ShowScene(assetCategory, callback);
    }

    /// <summary>
    /// Loads the story scene with this id from its bundle and hands it to loaded; the game goes on
    /// without the scene, calling back at once, when it can't be loaded.
    /// </summary>
    protected static IEnumerator LoadStoryScene(string sceneId, Action callback, Action<GameObject> loaded)
    {
        // Only one bundle request may run at a time.
        yield return GameAssetBundleManager.WaitWhileLoading();

        var request = GameAssetBundleManager.LoadStorySceneAsync<GameObject>(sceneId);
        if (request == null)
        {
            Debug.LogError("Could not load story scene " + sceneId);
            callback?.Invoke();
            yield break;
        }

        yield return request;
        loaded(request.asset as GameObject);
    }

    /// <summary>
    /// Runs an object already in the scene, with no callback, under the StoryPlayers category,
    /// whose bundle Finish then unloads.
    /// </summary>
    protected void TestInEditor()
    {
        gameObject.SetActive(false);
        ShowScene(AssetCategory.StoryPlayers, null);
    }

    private void ShowScene(AssetCategory assetCategory, Action callback)
    {
        this.assetCategory = assetCategory;

        OnStorySceneOpened(this);
        OnSceneOpened();

        if (EventSystem.current != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }

        CustomCursor.FadeOut();

        ScreenFade.FadeOut(() =>
        {
            gameObject.SetActive(true);
            StartCoroutine(ShowCoroutineInternal(callback));
        });
    }

    private IEnumerator ShowCoroutineInternal(Action callback)
    {
        canvasManager.DisableOtherCanvases(Canvas);
        WindowManager.OnFocusGroupOpened(this);

        yield return null;

        ScreenFade.FadeIn();

        yield return ShowCoroutine();

        bool fadedOut = false;

        ScreenFade.FadeOut(() =>
        {
            fadedOut = true;
        });

        // This is the virtual iterator declared below, not MonoBehaviour.StopCoroutine; it runs
        // while the fade out started above is still in progress.
        yield return StopCoroutine().GetEnumerator();

        // Teardown waits for the fade to finish so the screen is covered.
        yield return new WaitUntil(() => fadedOut);

        CleanUp();

        Finish(callback);
    }

    protected virtual void OnSceneOpened()
    {

    }

    protected virtual IEnumerator ShowCoroutine()
    {
        yield return null;
    }

    protected virtual IEnumerable StopCoroutine()
    {
        yield return null;
    }

    protected virtual void CleanUp()
    {
    }

    private void Finish(Action callback)
    {
        IsVisible = false;

        OnStorySceneClosed(this);

        gameObject.SetActive(false);
        canvasManager.EnableOtherCanvases();
        WindowManager.OnFocusGroupClosed(this);
        PresenceManager.UpdatePresence();

        // Destroy takes effect at the end of the frame, so the lines below still run on this
        // object.
        Destroy(gameObject);
        instance = null;

        // Unreferenced assets are unloaded first, then the category's bundle, then a full garbage
        // collection.
        Resources.UnloadUnusedAssets();
        GameAssetBundleManager.UnloadAssetBundle(assetCategory);
        GC.Collect();

        CustomCursor.FadeIn();

        callback?.Invoke();
    }

    private void Reset()
    {
        Canvas = GetComponent<Canvas>();
    }
}
