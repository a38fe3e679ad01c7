/*
 * Static bookkeeping for open windows and focus groups, which drives game pause and blur. Opening
 * a focus group records its window in openWindows and in the overlay or extra-layer list, and
 * picks which group gets focus; closing undoes this and refocuses the highest-priority group left.
 * A GameObject with this component is created on first use. Its Update clears the pending opening
 * and closing window once their transitions end, and CleanUp drops destroyed entries after a scene
 * unloads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class WindowManager : MonoBehaviour
{
	#region static fields

	private static List<BaseWindow> openWindows = new List<BaseWindow>(10);
	private static List<BaseWindow> overlayWindows = new List<BaseWindow>(10);
	private static List<BaseWindow> extraLayerWindows = new List<BaseWindow>();
	private static List<Canvas> disabledCanvases = new List<Canvas>();

	private static List<PriorityFocusGroup> focusGroups = new List<PriorityFocusGroup>();

	private static GameObject instance;
	#endregion

	#region Methods

	/// <summary>
	/// The most recently added open window, or null when none is open.
	/// </summary>
	public static BaseWindow TopMostWindow
	{
		get
		{
			if (openWindows.Count == 0)
				return null;

			return openWindows[openWindows.Count - 1];
		}
	}

	public static BaseWindow LastWindowClosing { get; private set; }

	public static BaseWindow NewWindowOpening { get; private set; }

	public static bool AnyWindowOpen
	{
		// A window that is still closing counts as open until Update sees it completely closed.
		get { return ScreenFade.FullscreenMessageVisible || openWindows.Count > 0 || LastWindowClosing != null; }
	}

	public static bool AnyWindowExceptForDispatchOpen
	{
		get { return AnyWindowOpen && DispatchWindow.CurrentDispatch == null && !(LastWindowClosing is DispatchWindow); }
	}

	public static bool AnyWindowOpenWithNoDispatchOnTop
	{
		get { return AnyWindowOpen && !(TopMostWindow is DispatchWindow) && !(LastWindowClosing is DispatchWindow); }
	}

	public static bool IsFullScreenWindowOpened { get; private set; }

	#endregion

	#region Window state control

	private static void OnWindowOpened(BaseWindow window)
	{
		// Initialize runs first so that the Update which clears NewWindowOpening and
		// LastWindowClosing exists.
		Initialize();

		NewWindowOpening = window;

		// Reopening a window that was still closing cancels its pending close.
		if (LastWindowClosing == window)
			LastWindowClosing = null;

		if (!openWindows.Contains(window))
		{
			openWindows.Add(window);
			UpdateGamePause();
		}

		if (window.Layer == WindowsLayers.Overlay || window.Layer == WindowsLayers.OverlayTop)
		{
			if (!overlayWindows.Contains(window))
				overlayWindows.Add(window);
		}
		else if (window.Layer == WindowsLayers.ExtraLayer)
		{
			if (!extraLayerWindows.Contains(window))
				extraLayerWindows.Add(window);
		}
	}

	private static void OnWindowClosed(BaseWindow window)
	{
		Initialize();

		if (NewWindowOpening == window)
			NewWindowOpening = null;

		// The closed window is remembered, so it still counts as open, and pauses the game if it
		// StopsTime, until it reports CompletelyClosed.
		LastWindowClosing = window;
		openWindows.Remove(window);

		if (window.Layer == WindowsLayers.Overlay || window.Layer == WindowsLayers.OverlayTop)
			overlayWindows.Remove(window);
		else if (window.Layer == WindowsLayers.ExtraLayer)
			extraLayerWindows.Remove(window);

		UpdateGamePause();
	}

	public static void OnFullScreenWindowOpened(BaseWindow window)
	{
		IsFullScreenWindowOpened = true;

		// Every other enabled canvas not tagged VisibleOnFullscreen is turned off and kept for
		// OnFullScreenWindowClosed.
		Canvas windowCanvas = window.GetComponentInParent<Canvas>();
		foreach (Canvas canvas in FindObjectsOfType<Canvas>())
		{
			if (canvas != windowCanvas && canvas.enabled && !canvas.CompareTag("VisibleOnFullscreen"))
			{
				canvas.enabled = false;
				disabledCanvases.Add(canvas);
			}
		}
	}

	public static void OnFullScreenWindowClosed(BaseWindow window)
	{
		// Opening a second fullscreen window before closing the first adds no canvas again; the
		// first close re-enables all of them.
		IsFullScreenWindowOpened = false;
		foreach (Canvas canvas in disabledCanvases)
			canvas.enabled = true;

		disabledCanvases.Clear();
	}

	#endregion

	#region Focus group control

	public static void OnFocusGroupOpened(PriorityFocusGroup focusGroup)
	{
		BaseWindow window = focusGroup as BaseWindow;
		if (window != null)
		{
			OnWindowOpened(window);
		}

		if (focusGroups.Contains(focusGroup))
			return;

		// A new group takes focus unless an existing group has a strictly higher priority. With
		// groups of priority 1 and 2 open, a new group of priority 2 takes focus, but one of
		// priority 1 does not.
		bool shouldNotGetFocus = focusGroups.Exists((PriorityFocusGroup f) => f.Priority > focusGroup.Priority);

		if (!shouldNotGetFocus)
		{
			focusGroups.ForEach((f) => f.ShouldGetFocus = false);
			focusGroup.ShouldGetFocus = true;
		}
		else
		{
			focusGroup.ShouldGetFocus = false;
		}

		focusGroups.Add(focusGroup);
		UpdateGamePause();
	}

	public static void OnFocusGroupClosed(PriorityFocusGroup focusGroup)
	{
		BaseWindow window = focusGroup as BaseWindow;
		if (window != null)
		{
			OnWindowClosed(window);
		}

		focusGroup.ShouldGetFocus = false;

		focusGroups.Remove(focusGroup);

		if (focusGroups.Count == 0)
		{
			UpdateGamePause();
			return;
		}

		// Focus returns to the highest-priority remaining group. Among equals the last one added
		// wins, because the scan starts from the end and replaces only on a strictly higher
		// priority.
		PriorityFocusGroup focusedGroup = focusGroups[focusGroups.Count - 1];

		for (int i = focusGroups.Count - 1; i >= 0; i--)
		{
			if (focusGroups[i].Priority > focusedGroup.Priority)
				focusedGroup = focusGroups[i];
		}

		focusedGroup.ShouldGetFocus = true;

		UpdateGamePause();
	}
	#endregion

	private static void Initialize()
	{
		if (instance != null)
			return;

		instance = new GameObject(typeof(WindowManager).Name);
		instance.AddComponent<WindowManager>();
		DontDestroyOnLoad(instance);
	}

	private void Awake()
	{
		SceneManager.sceneUnloaded += CleanUp;
	}

	private void Update()
	{
		// close *last window closing* if needed, to update gamePause properly
		if (LastWindowClosing != null && LastWindowClosing.CompletelyClosed)
		{
			LastWindowClosing = null;
			UpdateGamePause();
		}

		if (NewWindowOpening != null && NewWindowOpening.CompletelyOpen)
		{
			NewWindowOpening = null;
		}

		UpdateEffect();
	}

	private static void UpdateGamePause()
	{
		// The game pauses while a story is visible, while any open window stops time, or while the
		// closing window does.
		bool isPaused = BaseStoryScene.AnyStoryVisible;

		for (int i = 0; i < openWindows.Count; i++)
		{
			if (openWindows[i].StopsTime)
			{
				isPaused = true;
			}
		}

		if (LastWindowClosing != null && LastWindowClosing.StopsTime)
			isPaused = true;

		if (GameManager.GameInitialized)
			GameManager.IsPaused = isPaused;
	}

	private void UpdateEffect()
	{
		bool shouldDisableBlur = GameManager.GameInitialized
				&& GameManager.State.ShiftFinished
				&& (DayManager.Instance == null || !DayManager.Instance.HasPendingCalls)
				&& !GameManager.IsPaused;

		// The map blurs after a finished shift with no pending calls while the game is not paused,
		// or during a dispatch, but never while a fullscreen window is open.
		CameraBlurController.IsMapBlurred = (shouldDisableBlur || DispatchWindow.CurrentDispatch != null) && !IsFullScreenWindowOpened;
		// The map UI blurs only for open windows other than a dispatch.
		CameraBlurController.IsMapUIBlurred = openWindows.Count > 0 && DispatchWindow.CurrentDispatch == null && !IsFullScreenWindowOpened;

		CameraBlurController.IsScreenBlurred = (overlayWindows.Count > 0);
		CameraBlurController.IsOverlayBlured = (extraLayerWindows.Count > 0);
	}

	private void OnDestroy()
	{
		SceneManager.sceneUnloaded -= CleanUp;
	}

	public void CleanUp(Scene scene)
	{
		LastWindowClosing = null;

		RemoveIfNeeded(openWindows);

		IsFullScreenWindowOpened = false;
		RemoveIfNeeded(disabledCanvases);

		RemoveIfNeeded(overlayWindows);
		RemoveIfNeeded(extraLayerWindows);

		RemoveIfNeeded(focusGroups);
	}

	private void RemoveIfNeeded<T>(List<T> components) where T : Component
	{
		if (components == null)
			return;

		for (int i = components.Count - 1; i >= 0; i--)
		{
			// Unity's overloaded equality makes destroyed components compare equal to null, so
			// this drops entries destroyed with the scene. Walking backwards keeps the indexes
			// valid after each removal.
			if (components[i] == null)
				components.Remove(components[i]);
		}
	}
}
