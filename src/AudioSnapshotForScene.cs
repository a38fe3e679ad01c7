/*
 * Fades to the target snapshot at Start and back to the default when destroyed.
 */
using UnityEngine;

public class AudioSnapshotForScene : AudioSnapshotBlender
{
	[SerializeField] private float BlendTime = 1f;

	private void Start()
	{
		FadeToTarget(BlendTime);
	}

	private void OnDestroy()
	{
		FadeToDefault(BlendTime);
	}
}
