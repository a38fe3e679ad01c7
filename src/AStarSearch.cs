/*
 * Runs A* search from start until goal is dequeued or the frontier empties, and leaves its results
 * in cameFrom (each reached node's predecessor, with start mapped to itself) and costSoFar (the
 * cheapest cost found to each node).
 */
using System.Collections.Generic;

public class  AStarSearch
{
	public Dictionary<GraphNode, GraphNode> cameFrom = new Dictionary<GraphNode, GraphNode>();
	public Dictionary<GraphNode, float> costSoFar = new Dictionary<GraphNode, float>();

	AStarPriorityQueue frontier = new AStarPriorityQueue();

	public void Search(IWeightedGraph graph, GraphNode start, GraphNode goal)
	{
		frontier.Clear();
		cameFrom.Clear();
		costSoFar.Clear();

		frontier.Enqueue(start, 0);

		cameFrom[start] = start;
		costSoFar[start] = 0;

		while (frontier.Count > 0)
		{
			GraphNode current = frontier.Dequeue();

			if (current.Equals(goal))
			{
				break;
			}

			foreach (GraphNode next in graph.Neighbors(current))
			{
				float newCost = costSoFar[current] + graph.Cost(current, next);
				// A node is enqueued again whenever a cheaper cost reaches it, and any earlier
				// queue entry for it is not removed here.
				if (!costSoFar.ContainsKey(next)
					|| newCost < costSoFar[next])
				{
					costSoFar[next] = newCost;
					float priority = newCost + GraphNode.Heuristic(next, goal);
					frontier.Enqueue(next, priority);
					cameFrom[next] = current;
				}
			}
		}
	}
}
