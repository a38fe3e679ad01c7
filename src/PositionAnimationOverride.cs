/*
 * Each LateUpdate moves the object a Blend fraction toward TargetPosition: from 0 toward 10 at
 * Blend 0.5 gives 5, then 7.5.
 */
using System;
using UnityEngine;

public class PositionAnimationOverride : MonoBehaviour
{
	private void LateUpdate()
	{
		base.transform.position = Vector3.Lerp(base.transform.position, this.TargetPosition, this.Blend);
	}

	[SerializeField]
	private Vector3 TargetPosition;

	[SerializeField]
	private Single Blend;
}
