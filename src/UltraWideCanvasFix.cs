/*
 * At start, makes the canvas scale by height when the screen is wider than about 16:9, and by
 * width otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class UltraWideCanvasFix : MonoBehaviour
{
	[SerializeField]
	private CanvasScaler CanvasScaler;

	private void Reset()
	{
		CanvasScaler = GetComponent<CanvasScaler>();
	}

	private void Start()
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		// The threshold sits just above 16:9 (1.7778), so exact 16:9 screens still match width.
		if (aspectRatio > 1.7877778f)
		{
			CanvasScaler.matchWidthOrHeight = 1f;
		}
		else
		{
			CanvasScaler.matchWidthOrHeight = 0f;
		}
	}
}
