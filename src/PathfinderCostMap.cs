/*
 * Builds a square map of path costs from one centre cell to every cell within range of it. Search
 * has to run its three steps in order. InitiaizeMap sizes CostMap and marks cells off the grid or
 * outside the circle with -1. DoPathFinding then fills costSoFar over the square window, and
 * ExtractCosts copies those costs in, leaving float.MaxValue for anything masked or unreached.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathfinderCostMap
{
	private readonly BattleGrid graph;
	private int maxSupportedRange;
	/// <summary>
	/// Indexed [x offset + range, y offset + range], so for range 2 the cell at centre +1, -2 sits
	/// at [3, 0]. The array is only regrown for a larger range, so after a smaller search the
	/// entries beyond 2 * range + 1 keep older values.
	/// </summary>
	public float[,] CostMap;
	private readonly Queue<CellData> frontier = new Queue<CellData>();
	private readonly Dictionary<CellData, float> costSoFar = new Dictionary<CellData, float>();
	private readonly Dictionary<CellData, CellData> cameFrom = new Dictionary<CellData, CellData>();

	public PathfinderCostMap(BattleGrid graph)
	{
		this.graph = graph;
	}

	public void Search(int centerX, int centerY, int range)
	{
		this.InitiaizeMap(centerX, centerY, range);
		this.DoPathFinding(centerX, centerY, range);
		this.ExtractCosts(centerX, centerY, range);
	}

	private void InitiaizeMap(int centerX, int centerY, int range)
	{
		if (this.CostMap == null || this.maxSupportedRange < range)
		{
			int num = range * 2 + 1;
			this.CostMap = new float[num, num];
			this.maxSupportedRange = range;
		}
		CellData cellBy2DCoords = this.graph.GetCellBy2DCoords(centerX, centerY);
		Vector2 positionWorldSpace2D = cellBy2DCoords.PositionWorldSpace2D;
		// Cells farther than range * 1.4 in world-space distance from the centre, for example 4.2
		// for range 3, are masked with -1.
		float num2 = (float)range * 1.4f;
		for (int i = -range; i <= range; i++)
		{
			int num3 = i + range;
			for (int j = -range; j <= range; j++)
			{
				int num4 = j + range;
				if (i == 0 && j == 0)
				{
					this.CostMap[num3, num4] = 0f;
					continue;
				}
				CellData cellBy2DCoords2 = this.graph.GetCellBy2DCoords(centerX + i, centerY + j);
				if (cellBy2DCoords2 != null)
				{
					float num5 = Vector2.Distance(positionWorldSpace2D, cellBy2DCoords2.PositionWorldSpace2D);
					if (num5 > num2)
					{
						this.CostMap[num3, num4] = -1f;
					}
					else
					{
						this.CostMap[num3, num4] = float.MaxValue;
					}
				}
				else
				{
					this.CostMap[num3, num4] = -1f;
				}
			}
		}
	}

	private void DoPathFinding(int centerX, int centerY, int range)
	{
		this.frontier.Clear();
		this.cameFrom.Clear();
		this.costSoFar.Clear();
		CellData cellBy2DCoords = this.graph.GetCellBy2DCoords(centerX, centerY);
		// Uses a plain FIFO queue rather than a priority queue: a cell is queued again whenever a
		// cheaper cost reaches it, so costs settle at their minimum once the queue drains.
		this.frontier.Enqueue(cellBy2DCoords);
		this.cameFrom[cellBy2DCoords] = cellBy2DCoords;
		this.costSoFar[cellBy2DCoords] = 0f;
		int num = centerX - range;
		int num2 = centerY - range;
		int num3 = centerX + range;
		int num4 = centerY + range;
		while (this.frontier.Count > 0)
		{
			CellData cellData = this.frontier.Dequeue();
			List<CellData> neighbors = this.graph.GetNeighbors(cellData);
			for (int i = 0; i < neighbors.Count; i++)
			{
				CellData cellData2 = neighbors[i];
				// Bounds the search to the square window; masked cells inside it are still
				// searched, and only ExtractCosts drops them.
				if (cellData2.PositionX < num || cellData2.PositionX > num3 || cellData2.PositionY < num2 || cellData2.PositionY > num4)
				{
					continue;
				}
				float num5 = this.costSoFar[cellData] + this.graph.Cost(cellData, cellData2);
				float value = float.MaxValue;
				if (!this.costSoFar.TryGetValue(cellData2, out value) || num5 < value)
				{
					this.costSoFar[cellData2] = num5;
					this.frontier.Enqueue(cellData2);
					this.cameFrom[cellData2] = cellData;
				}
			}
		}
	}

	private void ExtractCosts(int centerX, int centerY, int range)
	{
		for (int i = -range; i <= range; i++)
		{
			int num = i + range;
			for (int j = -range; j <= range; j++)
			{
				int num2 = j + range;
				// Masked cells include those off the grid, so this check keeps null cells away
				// from the dictionary lookup below.
				if (this.CostMap[num, num2] == -1f)
				{
					this.CostMap[num, num2] = float.MaxValue;
					continue;
				}
				CellData cellBy2DCoords = this.graph.GetCellBy2DCoords(centerX + i, centerY + j);
				if (this.costSoFar.TryGetValue(cellBy2DCoords, out float value))
				{
					this.CostMap[num, num2] = value;
				}
				else
				{
					this.CostMap[num, num2] = float.MaxValue;
				}
			}
		}
	}
}
