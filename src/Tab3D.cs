/*
 * Reports a dropped tab when it hits something faster than 3 units per second.
 */
using UnityEngine;

public class Tab3D : MonoBehaviour
{
	private void OnCollisionEnter(Collision collision)
	{
		float magnitude = collision.relativeVelocity.magnitude;
		if (magnitude > 3.0f)
		{
			DayEndTabsScreen.OnTabDropped();
		}
	}
}
