/*
 * Weighted graph contract giving the cost between two nodes and the neighbors of a node.
 */
using System.Collections.Generic;

public interface IWeightedGraph
{
	float Cost(GraphNode a, GraphNode b);
	IEnumerable<GraphNode> Neighbors(GraphNode id);
}
