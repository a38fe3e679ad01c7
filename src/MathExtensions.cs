/*
 * Vector helpers for projecting a point onto a segment and for a signed angle about the y axis.
 */
using UnityEngine;

public static class MathExtensions
{
	public static Vector3 GetNearestPointToLine(Vector3 a, Vector3 b, Vector3 point, out float fillToB)
	{
		Vector3 pointV = point - a;
		Vector3 AB = b - a;
		// Dividing the dot product by the length twice gives its fraction along AB. For example,
		// a=(0,0,0), b=(2,0,0) and point=(1,1,0) give dot 2, then 1, so fillToB is 0.5, clamped to
		// the segment, and the result is (1,0,0).
		float sqrMagnitude = AB.magnitude;
		float value = Vector3.Dot(pointV, AB) / sqrMagnitude;
		fillToB = Mathf.Clamp01(value / sqrMagnitude);
		return a + AB * fillToB;
	}

	public static float GetAngleTowards(Vector3 from, Vector3 to)
	{
		Vector3 fromV = from;
		Vector3 crossProduct = Vector3.Cross(fromV, to);
		// The sign comes from the y of the cross product: from (0,0,1) to (1,0,0) the cross is
		// (0,1,0), giving +90.
		float angle = Vector3.Angle(fromV, to) * (crossProduct.y < 0 ? -1 : 1);
		return angle;
	}
}
