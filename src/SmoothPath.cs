using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rounds the corners of a cell path by cutting each sharp corner into two points, repeating with
/// shorter cuts, and keeps each point's source cell in nodeCells.
/// </summary>
public class SmoothPath
{
	/// <summary>
	/// Equals 1 - 1/sqrt(2); each iteration shrinks the cut length by this factor.
	/// </summary>
	private const float smoothCoef = 0.29289323f;

	private List<CellData> nodeCells = new List<CellData>();

	private List<Vector2> nodes = new List<Vector2>();

	public int Count => this.nodes.Count;

	public float Distance
	{
		get;
		private set;
	}

	public Vector3 this[int index] => new Vector3(this.nodes[index].x, 0f, this.nodes[index].y);

	public void Initialize(List<CellData> cells, int iterations, int startIndex = 0, int endIndex = 0)
	{
		// endIndex 0 means the last cell, so a path ending at index 0 cannot be asked for
		// explicitly.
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
		// The allowed corner angle starts at 90 degrees and grows by half of the previous step:
		// 90, 135, 157.5, closing on 180.
		float num = 90f;
		float num2 = num;
		for (int j = 0; j < iterations; j++)
		{
			this.SmoothCorners(num, edgeLength);
			edgeLength *= smoothCoef;
			num2 *= 0.5f;
			num += num2;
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
			Vector2 a = this.nodes[i - 1];
			Vector2 a2 = this.nodes[i];
			Vector2 b = this.nodes[i + 1];
			Vector2 normalized = (a - a2).normalized;
			Vector2 normalized2 = (b - a2).normalized;
			// The extra 1 degree lets exact right angles pass despite float error.
			if (Vector2.Angle(normalized, normalized2) <= cornerAngle + 1f)
			{
				Vector2 vector = a2 + normalized * edgeLength;
				Vector2 vector2 = a2 + normalized2 * edgeLength;
				this.nodes[i] = vector;
				this.nodes.Insert(i + 1, vector2);
				this.nodeCells.Insert(i + 1, this.nodeCells[i]);
				// Skips the inserted point so it is not cut again within the same pass.
				i++;
			}
		}
	}

	/// <summary>
	/// After smoothing, a run of points from one cell is cleared to null and a single midpoint
	/// tagged with that cell is added in the middle, so each cell maps to one point at its curve
	/// centre.
	/// </summary>
	private void AddCellPointToCenterOfTheCurve()
	{
		int num = 0;
		CellData cellData = this.nodeCells[0];
		for (int i = 1; i < this.nodes.Count; i++)
		{
			CellData cellData2 = this.nodeCells[i];
			if (cellData2 == cellData)
			{
				continue;
			}
			if (i > num + 1)
			{
				for (int j = num; j < i; j++)
				{
					this.nodeCells[j] = null;
				}
				// For a run of 4 points from index 0: num2 3, num3 1, and the midpoint goes
				// between points 1 and 2.
				int num2 = i - 1 - num;
				int num3 = num + num2 / 2;
				int num4 = num3 + 1;
				Vector2 item = (this.nodes[num3] + this.nodes[num4]) * 0.5f;
				this.nodes.Insert(num4, item);
				this.nodeCells.Insert(num4, cellData);
				i++;
			}
			num = i;
			cellData = cellData2;
		}
	}

	private void CalculateDistance()
	{
		this.Distance = 0f;
		for (int i = 1; i < this.nodes.Count; i++)
		{
			float num = Vector2.Distance(this.nodes[i - 1], this.nodes[i]);
			this.Distance += num;
		}
	}
}
