/*
 * Turns a list of grid cells into a smoothed polyline by cutting corners over several passes,
 * keeping beside each point the cell it came from. After smoothing, each cell's run of points is
 * collapsed so that the cell is tagged on one new point in the middle of the run and the others
 * hold null. Distance is then summed over the final points.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmoothPath
{
	private const float smoothCoef = 0.29289323f;

	private List<CellData> nodeCells = new List<CellData>();

	private List<Vector2> nodes = new List<Vector2>();

	public int Count => this.nodes.Count;

	public float Distance
	{
		get;
		private set;
	}

	/// <summary>
	/// Maps the 2D point (x, y) onto the ground plane as (x, 0, y).
	/// </summary>
	public Vector3 this[int index] => new Vector3(this.nodes[index].x, 0f, this.nodes[index].y);

	public void Initialize(List<CellData> cells, int iterations, int startIndex = 0, int endIndex = 0)
	{
		// An endIndex of 0 stands for the last cell.
		if (endIndex == 0)
		{
			endIndex = cells.Count - 1;
		}
		this.nodeCells.Clear();
		this.nodes.Clear();
		for (int i = startIndex; i <= endIndex; i++)
		{
			this.nodes.Add(cells[i].PositionWorldSpace2D);
			this.nodeCells.Add(cells[i]);
		}
		float edgeLength = 0.41005048f;
		// Each pass cuts corners up to a wider angle with a shorter cut: cornerAngle runs 90, 135,
		// 157.5, 168.75 and so on, and edgeLength shrinks by smoothCoef every pass.
		float cornerAngle = 90f;
		float angleStep = cornerAngle;
		for (int j = 0; j < iterations; j++)
		{
			this.SmoothCorners(cornerAngle, edgeLength);
			edgeLength *= smoothCoef;
			angleStep *= 0.5f;
			cornerAngle += angleStep;
		}
		this.AddCellPointToCenterOfTheCurve();
		this.CalculateDistance();
	}

	public List<Vector2> GetNodes()
	{
		return this.nodes;
	}

	public CellData GetCellForIndex(int index)
	{
		if (index >= this.Count)
		{
			return null;
		}
		return this.nodeCells[index];
	}

	/// <summary>
	/// Skips the null cells left by the run collapse and returns null when no later point has a
	/// cell.
	/// </summary>
	public CellData GetNextCellForIndex(int index)
	{
		for (int i = index + 1; i < this.Count; i++)
		{
			CellData cellData = this.nodeCells[i];
			if (cellData != null)
			{
				return cellData;
			}
		}
		return null;
	}

	private void SmoothCorners(float cornerAngle, float edgeLength)
	{
		for (int i = 1; i < this.nodes.Count - 1; i++)
		{
			Vector2 previous = this.nodes[i - 1];
			Vector2 corner = this.nodes[i];
			Vector2 next = this.nodes[i + 1];
			Vector2 toPrevious = (previous - corner).normalized;
			Vector2 toNext = (next - corner).normalized;
			// The angle between the two edges is 180 on a straight line, so a right-angle turn is
			// cut on the first pass and a 135 degree turn on the second; a straight stretch is not
			// cut until cornerAngle + 1 reaches 180 on the eighth pass.
			if (Vector2.Angle(toPrevious, toNext) <= cornerAngle + 1f)
			{
				Vector2 cutStart = corner + toPrevious * edgeLength;
				Vector2 cutEnd = corner + toNext * edgeLength;
				this.nodes[i] = cutStart;
				// The corner becomes two points along its edges, both tagged with the corner's
				// cell, and i steps past the new point.
				this.nodes.Insert(i + 1, cutEnd);
				this.nodeCells.Insert(i + 1, this.nodeCells[i]);
				i++;
			}
		}
	}

	private void AddCellPointToCenterOfTheCurve()
	{
		int runStart = 0;
		CellData runCell = this.nodeCells[0];
		// A run is handled only when the cell changes, so a final run that reaches the end of the
		// list keeps its cells.
		for (int i = 1; i < this.nodes.Count; i++)
		{
			CellData cell = this.nodeCells[i];
			if (cell == runCell)
			{
				continue;
			}
			// Only runs of two or more points are collapsed; a run of 3 from index 0 gets its
			// midpoint between points 1 and 2.
			if (i > runStart + 1)
			{
				for (int j = runStart; j < i; j++)
				{
					this.nodeCells[j] = null;
				}
				// For a run of 4 points from index 0: runLastOffset 3, beforeMid 1, and the midpoint goes
				// between points 1 and 2.
				int runLastOffset = i - 1 - runStart;
				int beforeMid = runStart + runLastOffset / 2;
				int afterMid = beforeMid + 1;
				Vector2 item = (this.nodes[beforeMid] + this.nodes[afterMid]) * 0.5f;
				this.nodes.Insert(afterMid, item);
				this.nodeCells.Insert(afterMid, runCell);
				i++;
			}
			runStart = i;
			runCell = cell;
		}
	}

	private void CalculateDistance()
	{
		this.Distance = 0f;
		for (int i = 1; i < this.nodes.Count; i++)
		{
			float segmentLength = Vector2.Distance(this.nodes[i - 1], this.nodes[i]);
			this.Distance += segmentLength;
		}
	}
}
