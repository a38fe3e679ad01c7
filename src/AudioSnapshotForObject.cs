/*
 * Fades to the target snapshot on enable and back to the default on disable.
 */
using UnityEngine;

public class AudioSnapshotForObject : AudioSnapshotBlender
{
	[SerializeField] private float BlendTime = 1f;

	private void OnEnable()
	{
		FadeToTarget(BlendTime);
	}

	private void OnDisable()
	{
		FadeToDefault(BlendTime);
	}
}
