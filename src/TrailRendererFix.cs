/*
 * Clears the trail renderer on each of its first three frames and then removes this component.
 */
using UnityEngine;

public class TrailRendererFix : MonoBehaviour
{
	[SerializeField]
	private TrailRenderer TrailRenderer;

	private int frames;

	private void Reset()
	{
		TrailRenderer = GetComponent<TrailRenderer>();
	}

	private void Update()
	{
		TrailRenderer.Clear();
		frames++;
		if (frames >= 3)
		{
			Destroy(this);
		}
	}
}
