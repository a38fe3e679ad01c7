/*
 * Holds one route query's outcome, which MapWeightedGraph.CalculatePath clears and refills in
 * place.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFindingResults
{
	public int LastEdgeOtherNodeIndex;

	public float LastEdgeFill;

	public Vector3 NearGoalPos;

	public float Length;

	public List<int> PathIndices = new List<int>();
}
