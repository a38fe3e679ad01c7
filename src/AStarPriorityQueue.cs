/*
 * A minimal priority queue for graph search: Enqueue appends to an unsorted list, and Dequeue
 * scans the whole list for the lowest priority.
 */
using System;
using System.Collections.Generic;

public class AStarPriorityQueue
{
	public AStarPriorityQueue()
	{
	}

	public int Count
	{
		get
		{
			return this.elements.Count;
		}
	}

	public void Enqueue(GraphNode item, float priority)
	{
		this.elements.Add(new AStarPriorityQueue.Tuple(item, priority));
	}

	/// <summary>
	/// Callers must check Count first, because an empty queue throws at elements[0]. The strict
	/// less-than keeps the earliest-added entry when priorities tie.
	/// </summary>
	public GraphNode Dequeue()
	{
		int index = 0;
		for (int i = 0; i < this.elements.Count; i++)
		{
			if (this.elements[i].Item2 < this.elements[index].Item2)
			{
				index = i;
			}
		}
		GraphNode item = this.elements[index].Item1;
		this.elements.RemoveAt(index);
		return item;
	}

	public void Clear()
	{
		this.elements.Clear();
	}

	private List<AStarPriorityQueue.Tuple> elements = new List<AStarPriorityQueue.Tuple>();

	private class Tuple
	{
		public Tuple(GraphNode item1, float item2)
		{
			this.Item1 = item1;
			this.Item2 = item2;
		}

		public GraphNode Item1;

		public float Item2;
	}
}
