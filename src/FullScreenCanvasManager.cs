using System.Collections.Generic;
using UnityEngine;

public class FullScreenCanvasManager
{
	List<Canvas> disabledCanvases = new List<Canvas>();

	/// <summary>
	/// Disables every other canvas except ones tagged "VisibleOnFullscreen" and remembers them so
	/// EnableOtherCanvases restores exactly that set.
	/// </summary>
	public void DisableOtherCanvases(Canvas thisCanvas)
	{
		// Get all canvases in the scene.
		var canvases = Object.FindObjectsOfType<Canvas>();

		// Disable all other canvases.
		foreach (var canvas in canvases)
		{
			if (canvas != thisCanvas && canvas.enabled && !canvas.CompareTag("VisibleOnFullscreen"))
			{
				canvas.enabled = false;
				disabledCanvases.Add(canvas);
			}
		}
	}

	public void EnableOtherCanvases()
	{
		// Reenable disabled canvases.
		foreach (var canvas in disabledCanvases)
		{
			canvas.enabled = true;
		}
		// Clearing keeps a second enable from touching canvases that were re-disabled elsewhere
		// since.
		disabledCanvases.Clear();
	}
}
