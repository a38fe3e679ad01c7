/*
 * Builds an undirected graph from a root's children and index-pair connections, then finds routes
 * by A* from a fixed start node to any point. Each query projects the goal onto the nearest
 * connection and places a temporary node there. It overrides the neighbour lists of that edge's
 * two endpoints, runs the search through the IWeightedGraph members below, and walks the came-from
 * chain back to fill a PathFindingResults. The temporary node and the override lists are shared
 * fields, so queries must not run interleaved.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapWeightedGraph : IWeightedGraph
{
	private List<GraphNode> nodes = new List<GraphNode>();

	private Dictionary<GraphNode, List<GraphNode>> neighborsMap = new Dictionary<GraphNode, List<GraphNode>>();

	private RouteConnection[] connections;

	private GraphNode startNode;

	private GraphNode nearGoalNeighbour1;

	private GraphNode nearGoalNeighbour2;

	private float fillTowardsNeighbor2;

	private AStarSearch search = new AStarSearch();

	private GraphNode nearGoalNode = new GraphNode("NearGoal");

	private List<GraphNode> nearGoalNeighbour1Neighbors = new List<GraphNode>();

	private List<GraphNode> nearGoalNeighbour2Neighbors = new List<GraphNode>();

	public Vector3 StartPosition => startNode.Position;

	public MapWeightedGraph(Transform nodesRoot, Transform start, RouteConnection[] connections)
	{
		this.connections = connections;
		// A node's index equals its child order, and connections refer to nodes by these indices.
		// If start isn't a direct child, startNode stays null.
		for (int i = 0; i < nodesRoot.childCount; i++)
		{
			Transform child = nodesRoot.GetChild(i);
			GraphNode graphNode = new GraphNode(child.transform.localPosition, i, child.name);
			nodes.Add(graphNode);
			if (child == start)
			{
				startNode = graphNode;
			}
		}
		// Adjacency is made symmetric, and repeated connections don't add duplicate neighbours. A
		// node with no connection gets no entry in neighborsMap.
		for (int j = 0; j < connections.Length; j++)
		{
			RouteConnection routeConnection = connections[j];
			GraphNode node1 = nodes[routeConnection.NodeIndex1];
			GraphNode node2 = nodes[routeConnection.NodeIndex2];
			List<GraphNode> node1Neighbors = GetDefaultNeighbors(node1);
			if (!node1Neighbors.Contains(node2))
			{
				node1Neighbors.Add(node2);
			}
			List<GraphNode> node2Neighbors = GetDefaultNeighbors(node2);
			if (!node2Neighbors.Contains(node1))
			{
				node2Neighbors.Add(node1);
			}
		}
	}

	public void CalculatePath(Vector3 goal, PathFindingResults results)
	{
		GenerateNewNodeNearGoal(goal);
		search.Search(this, startNode, nearGoalNode);
		results.PathIndices.Clear();
		results.Length = 0f;
		GraphNode current = nearGoalNode;
		GraphNode entryNode = null;
		// Walking back from the temporary node adds every real node but not the temporary node
		// itself, so for a route start → 3 → goal point, PathIndices becomes [start, 3]. Length
		// still includes the partial segment to the projected goal point.
		do
		{
			GraphNode previous = search.cameFrom[current];
			if (entryNode == null)
			{
				// The first predecessor is the endpoint through which the route enters the split
				// edge.
				entryNode = previous;
			}
			results.PathIndices.Insert(0, previous.Index);
			results.Length += Vector3.Distance(current.Position, previous.Position);
			current = previous;
		}
		while (current != startNode);
		results.NearGoalPos = nearGoalNode.Position;
		// The reported fill is t when the route enters through neighbour 1, and 1 − t when it
		// enters through neighbour 2. Example: t = 0.3 gives 0.3 or 0.7, measured from opposite
		// ends of the same edge.
		if (entryNode == nearGoalNeighbour1)
		{
			results.LastEdgeOtherNodeIndex = nearGoalNeighbour2.Index;
			results.LastEdgeFill = fillTowardsNeighbor2;
		}
		else
		{
			results.LastEdgeOtherNodeIndex = nearGoalNeighbour1.Index;
			results.LastEdgeFill = 1f - fillTowardsNeighbor2;
		}
	}

	private List<GraphNode> GetDefaultNeighbors(GraphNode node)
	{
		if (!neighborsMap.TryGetValue(node, out var value))
		{
			neighborsMap[node] = (value = new List<GraphNode>());
		}
		return value;
	}

	private void GenerateNewNodeNearGoal(Vector3 goal)
	{
		// The connection whose nearest point lies closest to the goal wins. Strict less-than keeps
		// the earlier connection on ties.
		float nearestDistance = float.MaxValue;
		fillTowardsNeighbor2 = 0f;
		for (int i = 0; i < connections.Length; i++)
		{
			GraphNode node1 = nodes[connections[i].NodeIndex1];
			GraphNode node2 = nodes[connections[i].NodeIndex2];
			float t = 0f;
			Vector3 nearestPointToLine = MathExtensions.GetNearestPointToLine(node1.Position, node2.Position, goal, out t);
			float distance = Vector3.Distance(nearestPointToLine, goal);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				fillTowardsNeighbor2 = t;
				nearGoalNeighbour1 = node1;
				nearGoalNeighbour2 = node2;
				nearGoalNode.Position = nearestPointToLine;
			}
		}
		// Each override list copies the endpoint's normal neighbours, drops the other endpoint and
		// adds the temporary node, so the search must pass through the split point. neighborsMap
		// itself is never changed.
		nearGoalNeighbour1Neighbors.Clear();
		nearGoalNeighbour1Neighbors.AddRange(neighborsMap[nearGoalNeighbour1]);
		nearGoalNeighbour1Neighbors.Remove(nearGoalNeighbour2);
		nearGoalNeighbour1Neighbors.Add(nearGoalNode);
		nearGoalNeighbour2Neighbors.Clear();
		nearGoalNeighbour2Neighbors.AddRange(neighborsMap[nearGoalNeighbour2]);
		nearGoalNeighbour2Neighbors.Remove(nearGoalNeighbour1);
		nearGoalNeighbour2Neighbors.Add(nearGoalNode);
	}

	float IWeightedGraph.Cost(GraphNode a, GraphNode b)
	{
		// Straight-line distance, used both as the step cost and for the temporary node.
		return Vector3.Distance(a.Position, b.Position);
	}

	IEnumerable<GraphNode> IWeightedGraph.Neighbors(GraphNode id)
	{
		// The override lists take precedence for the two chosen endpoints until the next query
		// replaces them.
		if (id == nearGoalNeighbour1)
		{
			return nearGoalNeighbour1Neighbors;
		}
		if (id == nearGoalNeighbour2)
		{
			return nearGoalNeighbour2Neighbors;
		}
		return neighborsMap[id];
	}
}
