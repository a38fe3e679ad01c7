/*
 * Resizes this image's RectTransform so the sprite covers Container at its own aspect ratio,
 * centred by zeroing the anchored position. It runs every LateUpdate and on inspector edits.
 */
using UnityEngine;
using UnityEngine.UI;

internal class GraphicsFitter : MonoBehaviour
{
	[SerializeField]
	private Image Graphic;

	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private RectTransform Container;

	private void Reset()
	{
		Graphic = GetComponent<Image>();
		RectTransform = GetComponent<RectTransform>();
	}

	private void OnValidate()
	{
		Fit();
	}

	private void LateUpdate()
	{
		Fit();
	}

	private void Fit()
	{
		// Does nothing until the image, its sprite, the container and the RectTransform are all
		// assigned.
		if (!(Graphic == null) && !(Graphic.sprite == null) && !(Container == null) && !(RectTransform == null))
		{
			float containerAspect = Container.sizeDelta.x / Container.sizeDelta.y;
			float imageAspect = Graphic.preferredWidth / Graphic.preferredHeight;
			// A relatively wider container fixes the width and lets the height overflow; otherwise
			// the height is fixed. For example, an 800x400 container with a square image gives
			// 800x800.
			if (containerAspect > imageAspect)
			{
				float width = Container.sizeDelta.x;
				float overflowHeight = width / imageAspect;
				RectTransform.anchoredPosition = Vector2.zero;
				RectTransform.sizeDelta = new Vector2(width, overflowHeight);
				return;
			}
			float height = Container.sizeDelta.y;
			float overflowWidth = height * imageAspect;
			RectTransform.anchoredPosition = Vector2.zero;
			RectTransform.sizeDelta = new Vector2(overflowWidth, height);
		}
	}
}
