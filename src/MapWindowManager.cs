/*
 * Places windows under one of several scene roots by layer. A single instance is registered in
 * Awake, and the static AddWindow reparents a window under the root for its layer. It then resets
 * the window's local position and scale and sets its offsets, so non-centered windows leave 180
 * units free at the bottom while centered windows fill the root. Calls made before any instance
 * exists only log an error.
 */
using System;
using UnityEngine;

public class MapWindowManager : MonoBehaviour
{
	[SerializeField]
	private Transform MapWindowsRoot;

	[SerializeField]
	private Transform DispatchWindowsRoot;

	[SerializeField]
	private Transform DefaultWindowsRoot;

	[SerializeField]
	private Transform AffairsWindowsRoot;

	[SerializeField]
	private Transform TopWindowsRoot;

	[SerializeField]
	private Transform OverlayWindowsRoot;

	[SerializeField]
	private Transform OverlayTopWindowsRoot;

	[SerializeField]
	private Transform ExtraLayerWindowsRoot;

	private static MapWindowManager instance;

	public static bool IsReady => instance != null;

	public static void AddWindow(BaseWindow window, WindowsLayers layer)
	{
		if (!IsReady)
		{
			Debug.LogError("Trying to create window '" + window.name + "' when the Window manager is still not ready!");
			return;
		}
		Transform parent = GetRoot(layer);
		window.transform.SetParent(parent);
		window.transform.localPosition = Vector3.zero;
		window.transform.localScale = Vector3.one;
		if (!window.IsCentered)
		{
			window.RectTransform.offsetMin = new Vector2(0f, 180f);
			window.RectTransform.offsetMax = new Vector2(0f, 0f);
		}
		else
		{
			window.RectTransform.offsetMin = new Vector2(0f, 0f);
			window.RectTransform.offsetMax = new Vector2(0f, 0f);
		}
	}

	private static Transform GetRoot(WindowsLayers layer)
	{
		return layer switch
		{
			WindowsLayers.Map => instance.MapWindowsRoot, 
			WindowsLayers.Dispatch => instance.DispatchWindowsRoot, 
			WindowsLayers.Default => instance.DefaultWindowsRoot, 
			WindowsLayers.Affairs => instance.AffairsWindowsRoot, 
			WindowsLayers.Top => instance.TopWindowsRoot, 
			WindowsLayers.Overlay => instance.OverlayWindowsRoot, 
			WindowsLayers.OverlayTop => instance.OverlayTopWindowsRoot, 
			WindowsLayers.ExtraLayer => instance.ExtraLayerWindowsRoot, 
			_ => throw new ApplicationException("Invalid layer: " + layer), 
		};
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		// Clears the static only if it still points to this object, so a newer instance's
		// registration survives.
		if (instance == this)
		{
			instance = null;
		}
	}
}
