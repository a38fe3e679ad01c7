/*
 * Four blur layers are switched on and off through static flags. Every flag setter re-applies the
 * layers on the live instance, if one exists. Only the highest-priority requested layer is
 * blurred, in the order overlay, screen, map UI, map. No layer is blurred while blur is disabled
 * or the pause menu is visible. Whenever the overall blur visibility flips, GraphicsQualityManager
 * is notified. Awake and OnDestroy bind or clear the static instance and reset three of the flags,
 * so the state starts fresh with each scene's controller.
 */
using UnityEngine;
using UnityEngine.Events;

public class CameraBlurController : MonoBehaviour
{
	[SerializeField]
	private ScreenBlurEffect MapBlur;

	[SerializeField]
	private ScreenBlurEffect MapUIBlur;

	[SerializeField]
	private ScreenBlurEffect ScreenBlur;

	[SerializeField]
	private ScreenBlurEffect OverlayBlur;

	private static bool isMapBlurred;

	private static bool isMapUIBlurred;

	private static bool isScreenBlurred;

	private static bool isOverlayBlurred;

	private bool wasBlurred;

	private static bool isBlurEnabled = true;

	private static CameraBlurController instance;

	public static bool IsBlurEnabled
	{
		get
		{
			return isBlurEnabled;
		}
		set
		{
			// Unlike the other setters, this one has no change check, so assigning the same value
			// still re-applies the layers.
			isBlurEnabled = value;
			if (instance != null)
			{
				instance.UpdateBlurInternal();
			}
		}
	}

	public static bool IsMapBlurred
	{
		get
		{
			return isMapBlurred;
		}
		set
		{
			if (isMapBlurred != value)
			{
				isMapBlurred = value;
				if (instance != null)
				{
					instance.UpdateBlurInternal();
				}
			}
		}
	}

	public static bool IsMapUIBlurred
	{
		get
		{
			return isMapUIBlurred;
		}
		set
		{
			if (isMapUIBlurred != value)
			{
				isMapUIBlurred = value;
				if (instance != null)
				{
					instance.UpdateBlurInternal();
				}
			}
		}
	}

	public static bool IsScreenBlurred
	{
		get
		{
			return isScreenBlurred;
		}
		set
		{
			if (isScreenBlurred != value)
			{
				isScreenBlurred = value;
				if (instance != null)
				{
					instance.UpdateBlurInternal();
				}
			}
		}
	}

	public static bool IsOverlayBlured
	{
		get
		{
			return isOverlayBlurred;
		}
		set
		{
			if (isOverlayBlurred != value)
			{
				isOverlayBlurred = value;
				if (instance != null)
				{
					instance.UpdateBlurInternal();
				}
			}
		}
	}

	public static bool IsBlurVisible
	{
		get
		{
			// The pause menu counts as visible blur on its own, even though UpdateBlurInternal
			// turns all four effects off while it is shown.
			return PauseMenu.IsVisible || (IsBlurEnabled && (IsMapBlurred || IsMapUIBlurred || IsScreenBlurred || IsOverlayBlured));
		}
	}

	public static void UpdateBlur()
	{
		if (instance != null)
		{
			instance.UpdateBlurInternal();
		}
		else
		{
			// With no controller in the scene, the quality manager is still notified so that it
			// can react to the changed flags.
			GraphicsQualityManager.OnGraphicsQualityChanged();
		}
	}

	private void UpdateBlurInternal()
	{
		// Each layer is blurred only if it is requested and no higher layer is. For example, with
		// the map and screen flags both set, ScreenBlur turns on and MapBlur stays off.
		if (OverlayBlur != null)
		{
			OverlayBlur.IsBlurred = (isOverlayBlurred && isBlurEnabled && !PauseMenu.IsVisible);
		}
		if (ScreenBlur != null)
		{
			ScreenBlur.IsBlurred = (isScreenBlurred && !isOverlayBlurred && isBlurEnabled && !PauseMenu.IsVisible);
		}
		if (MapUIBlur != null)
		{
			MapUIBlur.IsBlurred = (isMapUIBlurred && !isScreenBlurred && !isOverlayBlurred && isBlurEnabled && !PauseMenu.IsVisible);
		}
		if (MapBlur != null)
		{
			MapBlur.IsBlurred = (isMapBlurred && !isMapUIBlurred && !isScreenBlurred && !isOverlayBlurred && isBlurEnabled && !PauseMenu.IsVisible);
		}
		// The comparison runs before wasBlurred is updated, so the quality manager is notified
		// only when visibility actually changes.
		if (wasBlurred != IsBlurVisible)
		{
			GraphicsQualityManager.OnGraphicsQualityChanged();
		}
		wasBlurred = IsBlurVisible;
	}

	private void Awake()
	{
		instance = this;
		isMapBlurred = false;
		isMapUIBlurred = false;
		isScreenBlurred = false;
	}

	private void OnDestroy()
	{
		isMapBlurred = false;
		isMapUIBlurred = false;
		isScreenBlurred = false;
		instance = null;
	}
}
