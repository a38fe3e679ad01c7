/*
 * Records a Cloth's per-vertex max distances and vertex positions into serialized arrays, so a
 * mesh vertex can later be matched to a cloth vertex by position. Reset fills both references from
 * the same GameObject and collects at once. The lookup pairs the two arrays by index, so they must
 * come from the same vertex order.
 */
using UnityEngine;

public class ClothFix : MonoBehaviour
{
	[SerializeField]
	private Cloth Cloth;

	[SerializeField]
	private SkinnedMeshRenderer SkinnedMesh;

	[SerializeField]
	private float[] Distances;

	[SerializeField]
	private Vector3[] Positions;

	private void Reset()
	{
		Cloth = GetComponent<Cloth>();
		SkinnedMesh = GetComponent<SkinnedMeshRenderer>();
		CollectCoefficients();
	}

	[ContextMenu("CollectCoefficients")]
	private void CollectCoefficients()
	{
		if (Cloth == null)
		{
			Debug.LogError("No cloth is set", base.gameObject);
			return;
		}
		Distances = new float[Cloth.coefficients.Length];
		for (int i = 0; i < Distances.Length; i++)
		{
			Distances[i] = Cloth.coefficients[i].maxDistance;
		}
		Positions = new Vector3[Cloth.vertices.Length];
		for (int j = 0; j < Cloth.vertices.Length; j++)
		{
			Positions[j] = Cloth.vertices[j];
		}
		if (Distances.Length != Positions.Length)
		{
			Debug.LogError("The number of vertices and coefficients doesn't match");
		}
	}

	/// <summary>
	/// Does a linear search for the first stored position within 0.001 units of the vertex and
	/// returns that vertex's max distance. When nothing matches it returns float.MaxValue.
	/// </summary>
	private float GetMaxDistanceFromCloth(Vector3 meshVertex)
	{
		for (int i = 0; i < Positions.Length; i++)
		{
			if (Vector3.Distance(Positions[i], meshVertex) < 0.001f)
			{
				return Distances[i];
			}
		}
		return float.MaxValue;
	}
}
