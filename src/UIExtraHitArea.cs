/*
 * Holds settings for enlarging this element's hit area by Padding on each side. Reset defaults the
 * padding to 5 per side and sets IgnoreLayout when a horizontal or vertical layout group is
 * present.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExtraHitArea : MonoBehaviour
{
	[SerializeField]
	[Tooltip("The extra hit area from each side.")]
	private RectOffset Padding;

	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private bool IgnoreLayout;

	private void Reset()
	{
		Padding = new RectOffset(5, 5, 5, 5);
		RectTransform = GetComponent<RectTransform>();
		IgnoreLayout = GetComponent<HorizontalOrVerticalLayoutGroup>() != null;
	}
}
