/*
 * Holds a node's position, index and name, and the A* heuristic is the straight-line distance
 * between two nodes' positions.
 */
using UnityEngine;

public class GraphNode
{
    public Vector3 Position;
    public int Index;
    public string Name;

    public GraphNode(string name)
    {
        Name = name;
    }

    public GraphNode(Vector3 position, int index, string name)
    {
        Position = position;
        Index = index;
        Name = name;
    }

    public static float Heuristic(GraphNode a, GraphNode b)
    {
        return Vector3.Distance(a.Position, b.Position);
    }
}
