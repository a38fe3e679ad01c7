/*
 * Finds grid paths with A* over BattleGrid cells and then trims or prices them for movement. Both
 * public overloads and SearchLimitedPath lead into the CellData Search. It expands cells from a
 * PriorityQueue, relaxes edges through CheckNode and rebuilds the route from cameFrom with
 * GetResultPath. The queue and both dictionaries are shared by all searches and cleared at the
 * start of each one, so a PathFinder runs one search at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinder
{
	private readonly BattleGrid graph;
	private readonly PriorityQueue frontier = new PriorityQueue();
	private readonly Dictionary<CellData, float> costSoFar = new Dictionary<CellData, float>();
	private readonly Dictionary<CellData, CellData> cameFrom = new Dictionary<CellData, CellData>();

	public PathFinder(BattleGrid graph)
	{
		this.graph = graph;
	}

	/// <summary>
	/// Searches with no distance bound, then keeps the longest prefix whose summed world-space step
	/// lengths fit in maxDistance cells, and returns that length rounded up to whole cells. Example
	/// with CellSize s, maxDistance 2 and steps of 1s, 1.41s and 1s: the first step fits, 2.41s
	/// does not, so two cells stay and 1 is returned. An empty or one-cell path returns 0.
	/// </summary>
	public int SearchLimitedPath(int startX, int startY, int goalX, int goalY, int maxDistance, List<CellData> path)
	{
		CellData startCell = this.graph.GetCellBy2DCoords(startX, startY);
		CellData goalCell = this.graph.GetCellBy2DCoords(goalX, goalY);
		// An impassable goal is searched as occupied, so the path stops next to it.
		this.Search(startCell, goalCell, int.MaxValue, !goalCell.IsPassable, path);
		float maxLength = (float)maxDistance * CellData.CellSize;
		float keptLength = 0f;
		int i = 1;
		for (; i < path.Count; i++)
		{
			float stepLength = Vector2.Distance(path[i].PositionWorldSpace2D, path[i - 1].PositionWorldSpace2D);
			if (keptLength + stepLength <= maxLength)
			{
				keptLength += stepLength;
				continue;
			}
			break;
		}
		if (i < path.Count)
		{
			path.RemoveRange(i, path.Count - i);
		}
		return Mathf.CeilToInt(keptLength / CellData.CellSize);
	}

	public float Search(int startX, int startY, int goalX, int goalY, int maxDistanceInCells, bool pathToOccupiedCell, List<CellData> path)
	{
		CellData startCell = this.graph.GetCellBy2DCoords(startX, startY);
		CellData goalCell = this.graph.GetCellBy2DCoords(goalX, goalY);
		return this.Search(startCell, goalCell, maxDistanceInCells, pathToOccupiedCell, path);
	}

	/// <summary>
	/// Returns the cost of the path found, or 0 with an empty path when the goal is farther than
	/// the bound in a straight line or can't be reached within it; a start equal to the goal also
	/// gives 0, with a one-cell path.
	/// </summary>
	public float Search(CellData start, CellData goal, int maxDistanceInCells, bool pathToOccupiedCell, List<CellData> path)
	{
		path.Clear();
		float maxDistance = (float)maxDistanceInCells * CellData.CellSize;
		if (Vector2.Distance(start.PositionWorldSpace2D, goal.PositionWorldSpace2D) > maxDistance)
		{
			return 0f;
		}
		this.frontier.Clear();
		this.cameFrom.Clear();
		this.costSoFar.Clear();
		this.frontier.Enqueue(start, 0f);
		this.cameFrom[start] = start;
		this.costSoFar[start] = 0f;
		bool goalReached = false;
		while (this.frontier.Count > 0)
		{
			CellData current = this.frontier.Dequeue();
			if (current == goal)
			{
				goalReached = true;
				break;
			}
			List<CellData> neighbors = this.graph.GetNeighbors(current);
			for (int i = 0; i < neighbors.Count; i++)
			{
				CellData neighbor = neighbors[i];
				this.CheckNode(goal, maxDistance, current, neighbor);
			}
			// Gives each expanded cell a direct edge to the goal when the grid reports them
			// connected, so the goal can be reached even when it isn't among the neighbours.
			if (pathToOccupiedCell)
			{
				if (this.graph.AreConnected(current.PositionX, current.PositionY, goal.PositionX, goal.PositionY))
				{
					this.CheckNode(goal, maxDistance, current, goal);
				}
			}
		}
		float result = 0f;
		if (goalReached)
		{
			result = this.costSoFar[goal];
			this.GetResultPath(start, goal, path);
			if (pathToOccupiedCell)
			{
				// Drops the goal itself, but the returned cost still includes the step into it.
				path.RemoveAt(path.Count - 1);
			}
		}
		return result;
	}

	public static int GetActionPoints(float pathLength, int maxMoveDistance)
	{
		// Costs 1 point when the path fits in maxMoveDistance cells, with 0.001 of slack for
		// rounding, and 2 otherwise; with CellSize 1 and maxMoveDistance 4, a length of 4.0005
		// costs 1 and 4.01 costs 2.
		return (!(pathLength > (float)maxMoveDistance * CellData.CellSize + 0.001f)) ? 1 : 2;
	}

	private void CheckNode(CellData goal, float maxDistance, CellData current, CellData next)
	{
		// Relaxes the edge from current to next and drops costs over the bound; a cell is queued
		// again each time a cheaper cost is found, so the queue can hold stale duplicates that get
		// expanded again.
		float newCost = this.costSoFar[current] + this.graph.Cost(current, next);
		if (newCost <= maxDistance)
		{
			float value = float.MaxValue;
			if (!this.costSoFar.TryGetValue(next, out value) || newCost < value)
			{
				this.costSoFar[next] = newCost;
				float priority = newCost + this.Heuristic(next, goal);
				this.frontier.Enqueue(next, priority);
				this.cameFrom[next] = current;
			}
		}
	}

	private float Heuristic(CellData a, CellData b)
	{
		return Vector2.Distance(a.PositionWorldSpace2D, b.PositionWorldSpace2D);
	}

	private void GetResultPath(CellData start, CellData goal, List<CellData> path)
	{
		CellData cellData = goal;
		path.Add(goal);
		while (cellData != start)
		{
			cellData = this.cameFrom[cellData];
			path.Add(cellData);
		}
		path.Reverse();
	}
}
