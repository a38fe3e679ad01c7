/*
 * Animates this RectTransform's height toward another element's height plus ExtraHeight. BlendTo
 * records the current height as the start and resets the timer, then each Update lerps from that
 * start toward the target's height over BlendDuration seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlendToPreferredHeight : MonoBehaviour
{
	[SerializeField]
	private float BlendDuration = 0.5f;

	[SerializeField]
	private LayoutElement DefaultTarget;

	[SerializeField]
	private RectTransform RectTransform;

	[SerializeField]
	private float ExtraHeight;

	private LayoutElement elementToBlendTo;

	private float startHeight;

	private float time;

	private void Reset()
	{
		RectTransform = GetComponent<RectTransform>();
	}

	private void Enabled()
	{
		elementToBlendTo = null;
		float y = elementToBlendTo.GetComponent<RectTransform>().sizeDelta.y + ExtraHeight;
		RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y);
	}

	public void BlendTo(LayoutElement element)
	{
		elementToBlendTo = element;
		time = 0f;
		startHeight = RectTransform.sizeDelta.y;
	}

	private void Update()
	{
		// The blend runs only while a target is set and time is below BlendDuration. Once time is
		// clamped to the duration, the height stops following the target.
		if (!(elementToBlendTo == null) && !(time >= BlendDuration))
		{
			time += Time.deltaTime;
			if (time > BlendDuration)
			{
				time = BlendDuration;
			}
			// The target height is reread every frame, so a target that resizes mid-blend is still
			// followed.
			float targetHeight = elementToBlendTo.GetComponent<RectTransform>().sizeDelta.y + ExtraHeight;
			float height = Mathf.Lerp(startHeight, targetHeight, time / BlendDuration);
			RectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
		}
	}
}
