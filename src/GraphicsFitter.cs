using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes the image to cover the container while keeping its aspect ratio, like a "cover" fit.
/// </summary>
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
		if (!(Graphic == null) && !(Graphic.sprite == null) && !(Container == null) && !(RectTransform == null))
		{
			// sizeDelta matches the container's real size only when its anchors do not stretch.
			float num = Container.sizeDelta.x / Container.sizeDelta.y;
			float num2 = Graphic.preferredWidth / Graphic.preferredHeight;
			// A wider container fixes width and overflows height: container 200x100 with a 1:1
			// image gives 200x200.
			if (num > num2)
			{
				float x = Container.sizeDelta.x;
				float y = x / num2;
				RectTransform.anchoredPosition = Vector2.zero;
				RectTransform.sizeDelta = new Vector2(x, y);
				return;
			}
			float y2 = Container.sizeDelta.y;
			float x2 = y2 * num2;
			RectTransform.anchoredPosition = Vector2.zero;
			RectTransform.sizeDelta = new Vector2(x2, y2);
		}
	}
}
