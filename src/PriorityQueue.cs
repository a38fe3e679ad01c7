/*
 * Holds cells with float priorities in two parallel unsorted lists. Enqueue appends, and Dequeue
 * scans for the smallest priority, so dequeuing takes linear time.
 */
using System.Collections.Generic;

public class PriorityQueue
{
	private List<CellData> elements = new List<CellData>();
	private List<float> priorities = new List<float>();

	public int Count => this.elements.Count;

	public void Enqueue(CellData node, float priority)
	{
		this.elements.Add(node);
		this.priorities.Add(priority);
	}

	public CellData Dequeue()
	{
		int index = 0;
		for (int i = 0; i < this.elements.Count; i++)
		{
			// Strict less-than means that among equal priorities the earliest entry wins; on an
			// empty queue the list indexing throws.
			if (this.priorities[i] < this.priorities[index])
			{
				index = i;
			}
		}
		CellData result = this.elements[index];
		this.elements.RemoveAt(index);
		this.priorities.RemoveAt(index);
		return result;
	}

	public void Clear()
	{
		this.elements.Clear();
		this.priorities.Clear();
	}
}
