/*
 * Smooths changes to a LayoutElement's preferred height. Each LateUpdate it measures the natural
 * height with the override cleared, then eases the override toward it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LayoutSmoothSizeChange : MonoBehaviour
{
	[SerializeField]
	private LayoutElement Element;

	private RectTransform rectTransform;

	private float timeAwake;

	private float? previousSize;

	private void Reset()
	{
		Element = GetComponent<LayoutElement>();
	}

	private void Awake()
	{
		rectTransform = Element.GetComponent<RectTransform>();
	}

	private void OnEnable()
	{
		timeAwake = 0f;
	}

	private void LateUpdate()
	{
		timeAwake += Time.deltaTime;
		// Clearing the override to -1 makes LayoutUtility report the content's own preferred
		// height rather than the smoothed one.
		Element.preferredHeight = -1f;
		float preferredHeight = LayoutUtility.GetPreferredHeight(rectTransform);
		if (previousSize.HasValue)
		{
			// For the first half second after enabling, the measured height is applied directly
			// with no easing.
			if (timeAwake <= 0.5f)
			{
				Element.preferredHeight = preferredHeight;
			}
			else
			{
				Element.preferredHeight = Mathf.Lerp(previousSize.Value, preferredHeight, GetInterpolationCoef());
			}
		}
		previousSize = Element.preferredHeight;
	}

	private static float GetInterpolationCoef()
	{
		return Mathf.Clamp(Time.deltaTime * 5f, 0.1f, 0.25f);
	}
}
