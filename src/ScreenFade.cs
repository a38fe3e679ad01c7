/*
 * Runs a persistent singleton overlay that fades the screen to and from black through the
 * Animator's IsVisible bool. FadeIn and FadeOut set that bool and queue callbacks. FadeInEnded and
 * FadeOutEnded, called when an animation finishes, update the done flags and run the queued
 * callbacks. The overlay also shows a save message and a full-screen message over a blacked-out
 * screen, and fades in automatically after scene loads. Each frame it spins a loading icon and
 * passes a separate 0..1 visibility value to AudioManager.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenFade : MonoBehaviour
{
	[SerializeField]
	private Animator SaveMessageAnimator;
	[SerializeField]
	private FullScreenMessageWindow FullScreenMessage;
	[SerializeField]
	private CanvasGroup CanvasGroup;
	[SerializeField]
	private Image Overlay;
    [SerializeField]
    private Image Vingette;
    [SerializeField]
    private Transform LoadingIcon;
	[SerializeField]
	private float StartupFadeInDelay = 0.5f;

    /// <summary>
    /// The callbacks are static and are shared through the single instance.
    /// </summary>
    private static Action fadeInCallback;
    private static Action fadeOutCallback;
    private bool fadeInEnded = false;
    /// <summary>
    /// The screen starts black: Awake sets IsVisible true, and this flag starts true to match.
    /// </summary>
    private bool fadeOutEnded = true;

    private static int showHandle = Animator.StringToHash("Show");
    private static int hideHandle = Animator.StringToHash("Hide");
    private static int isVisibleHandle = Animator.StringToHash("IsVisible");

    public static bool IsFading
    {
        get
        {
            // Returns false only once a fade-in has finished and no new fade has started. It is
            // true during any fade and while the screen is fully black.
            return instance != null && (!instance.fadeInEnded || instance.fadeOutEnded);
        }
    }

	public static bool FullscreenMessageVisible { get; private set; }

    public static void SetFadeColor(Color color)
    {
        if(instance == null)
        {
            return;
        }
        instance.Overlay.color = color;
        instance.Vingette.color = color;
    }

	public static void FadeIn(Action callback = null)
	{
		// When there is no instance, the fade-in is already finished, or the animator is already
		// in ScreenVisible, the callback runs immediately instead of being queued. The bool is
		// still set so the animator stays consistent.
		if (instance == null || instance.fadeInEnded || (instance.animator.GetCurrentAnimatorStateInfo(0).IsName("ScreenVisible")))
		{
			if (instance != null)
			{
				instance.animator.SetBool(isVisibleHandle, false);
				instance.isFadingIn = true;
			}

			if (callback != null)
			{
				callback.Invoke();
			}

			return;
		}

        instance.fadeInEnded = false;
        instance.fadeOutEnded = false;

        // If a fade-in is already pending, the new callback is chained after the old one, so both
        // run in call order.
        SetFadeInCallback(callback);

        instance.animator.SetBool(isVisibleHandle, false);
		instance.isFadingIn = true;
	}

    private static void SetFadeInCallback(Action newCallback)
    {
        if(fadeInCallback != null)
        {
            if (newCallback != null)
            {
                var oldCallback = fadeInCallback;
                fadeInCallback = () => {
                    oldCallback();
                    newCallback();
                };
            }
        }
        else
        {
            fadeInCallback = newCallback;
        }
    }

    public static void FadeOut(Action callback = null)
	{
		// This mirrors FadeIn: the callback runs at once if the screen is already black or fading
		// out has already ended.
		if (instance == null || instance.fadeOutEnded || (instance.animator.GetCurrentAnimatorStateInfo(0).IsName("ScreenBlack")))
		{
			if (instance != null)
			{
				instance.animator.SetBool(isVisibleHandle, true);
				instance.isFadingIn = false;
			}

			if (callback != null)
			{
				callback.Invoke();
			}

			return;
		}

        instance.fadeInEnded = false;
        instance.fadeOutEnded = false;

        SetFadeoutCallback(callback);
		instance.animator.SetBool(isVisibleHandle, true);
		instance.isFadingIn = false;
	}

    private static void SetFadeoutCallback(Action newCallback)
    {
        if(fadeOutCallback != null)
        {
            if (newCallback != null)
            {
                var oldCallback = fadeOutCallback;
                fadeOutCallback = () => {
                    oldCallback();
                    newCallback();
                };
            }
        }
        else
        {
            fadeOutCallback = newCallback;
        }
    }

	public static void ShowSaveMessage()
	{
		// There is no null check here, so an instance must exist.
		instance.SaveMessageAnimator.SetTrigger(showHandle);
	}

    public static void HideSaveMessage()
    {
        instance.SaveMessageAnimator.SetTrigger(hideHandle);
    }

	public static void ShowFullScreenMessage(string message, string option1, string option2, Action<int> callback)
	{
		if(instance == null)
		{
			return;
		}

		// already on screen!
		if(FullscreenMessageVisible)
		{
			return;
		}

		// The flag is set before the fade-out starts, so a second call during the fade is ignored.
		FullscreenMessageVisible = true;

		// The message appears only after the screen is fully black. The canvas is made interactive
		// so its buttons can be used.
		FadeOut(() => {
			CustomCursor.FadeIn();
			instance.CanvasGroup.interactable = true;
			instance.CanvasGroup.blocksRaycasts = true;
			instance.FullScreenMessage.Show(message, option1, option2, callback);
		});
	}

	public static void HideFullScreenMessage(Action callback = null)
	{
		// If the window is not open, the flag is cleared and the callback runs right away.
		if(instance == null || !instance.FullScreenMessage.IsOpen)
		{
			FullscreenMessageVisible = false;

			if(callback != null)
			{
				callback.Invoke();
			}

			return;
		}

		// Input is blocked while the window plays its hide.
		instance.CanvasGroup.interactable = false;
		instance.CanvasGroup.blocksRaycasts = false;
		instance.FullScreenMessage.Hide(() => {
			FullscreenMessageVisible = false;

			if(callback != null)
			{
				callback.Invoke();
			}
		});
	}

	[ContextMenu("ShowTestMessage")]
	public void ShowTestMessage()
	{
		ShowFullScreenMessage("Message", "Close", string.Empty,
			(choice) =>
			{
				HideFullScreenMessage();
				FadeIn();
			});
	}

    public void FadeInEnded()
    {
        fadeOutEnded = false;
        fadeInEnded = true;

        // The stored callback is cleared before it is invoked, so a callback that starts another
        // fade-in queues a fresh one rather than being run again.
        var callback = fadeInCallback;
        if(callback != null)
        {
            fadeInCallback = null;
            callback.Invoke();
        }
    }

    public void FadeOutEnded()
    {
        fadeInEnded = false;
        fadeOutEnded = true;

        var callback = fadeOutCallback;
        if(callback != null)
        {
            fadeOutCallback = null;
            callback.Invoke();
        }
    }

	private static ScreenFade instance;
	private Animator animator;
	private float defaultScale;
	private float angle;
	private float visibility;
	private string sceneName;
	private const float fadeSpeed = 1.5f;
	private bool isFadingIn;
	private float life;

	private void Awake()
	{
		// Any later copy is destroyed, and the first instance survives scene changes.
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);

		animator = GetComponent<Animator>();
		// The overlay starts visible, meaning the screen starts black.
		animator.SetBool(isVisibleHandle, true);

		instance = this;

		SceneManager.sceneLoaded += SceneLoaded;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= SceneLoaded;
	}

	private void SceneLoaded(Scene scene, LoadSceneMode mode)
	{
		sceneName = scene.name;

		// Map and asset-bundle scenes, compared in lowercase, get no automatic fade-in here.
		if(sceneName == "Map" || GameAssetBundleManager.AssetBundleScenes.Contains(sceneName.ToLower()))
		{
			return;
		}

		// FadeIn runs after StartupFadeInDelay seconds.
		this.InvokeAction(FadeInAfterSceneLoad, StartupFadeInDelay);
	}

	private void FadeInAfterSceneLoad()
	{
		FadeIn();
	}

	/// <summary>
	/// Start covers the opposite case to SceneLoaded. Map or asset-bundle scene names get a fade-in
	/// here after the same delay.
	/// </summary>
	private IEnumerator Start()
	{
		if(sceneName != "Map" && !GameAssetBundleManager.AssetBundleScenes.Contains(sceneName.ToLower()))
		{
			yield break;
		}

		yield return new WaitForSeconds(StartupFadeInDelay);

		FadeIn();
	}

	private void Update()
	{
		// Scaled deltaTime is used, so the icon spin and the visibility ramp stop when timeScale
		// is 0. The icon turns 180 degrees per second.
		angle += Time.deltaTime * 180f;
		LoadingIcon.localRotation = Quaternion.Euler(0f, -angle, 0f);

		if(isFadingIn)
		{
			// Visibility moves by 1.5 per second, independent of the animator. From 0, it reaches
			// 0.6 after 0.4 s and a full swing takes about 0.67 s.
			visibility += Time.deltaTime * fadeSpeed;
		}
		else
		{
			visibility -= Time.deltaTime * fadeSpeed;
		}

		visibility = Mathf.Clamp01(visibility);
		AudioManager.SetScreenVisibility(visibility);
	}
}
