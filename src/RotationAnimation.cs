/*
 * Sets an absolute rotation of elapsed time × Frequency × 360 degrees about Axis; at Frequency 1,
 * 0.25 s gives 90 degrees.
 */
using System;
using UnityEngine;

public class RotationAnimation : MonoBehaviour
{
	private void Update()
	{
		this.time += Time.deltaTime;
		base.transform.rotation = Quaternion.AngleAxis(this.time * this.Frequency * 360f, this.Axis);
	}

	private Single time;

	[SerializeField]
	private Single Frequency = 1f;

	[SerializeField]
	private Vector3 Axis = new Vector3(0f, 0f, 1f);
}
