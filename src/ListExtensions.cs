/*
 * Extension helpers for List: random shuffles and picks using UnityEngine.Random, pop-style
 * removals that return the removed item, a ranged append and an element-by-element comparison.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ListExtensions
{
	public static List<T> Randomize<T>(this List<T> list)
	{
		List<T> workingList = new List<T>();
		for (int i = 0; i < list.Count; ++i)
		{
			// Builds a new list by inserting each item at a random spot among those placed so far,
			// leaving the input untouched. Range's int upper bound is exclusive, so Count + 1 lets
			// an item land at the end.
			int randomIndex = UnityEngine.Random.Range(0, workingList.Count + 1);
			workingList.Insert(randomIndex, list[i]);
		}
		return workingList;
	}

	/// <summary>
	/// Shuffles in place: Count times, it takes a random item out and reinserts it at a random
	/// index of the shortened list.
	/// </summary>
	public static void RandomizeThis<T>(this List<T> list)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			int index = UnityEngine.Random.Range(0, list.Count);
			T item = list[index];
			list.RemoveAt(index);
			list.Insert(UnityEngine.Random.Range(0, list.Count), item);
		}
	}

	public static T GetRandomItem<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// When count covers the whole list, the same instance is returned rather than a copy.
	/// Otherwise random items are removed from a copy until count remain, in their original order.
	/// </summary>
	public static List<T> GetRandomItems<T>(this List<T> list, int count)
	{
		if (list.Count <= count)
		{
			return list;
		}
		List<T> workingList = new List<T>(list);
		while(workingList.Count > count)
		{
			workingList.RemoveAt(UnityEngine.Random.Range(0, workingList.Count));
		}
		return workingList;
	}

	public static T PopRandomItem<T>(this List<T> list, int minIndex = 0, int maxIndex = 0)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		// Both bounds at 0 select the whole list. The pick spans 0 to maxIndex inclusive, so
		// maxIndex 3 gives Range(0, 4).
		if (minIndex == 0 && maxIndex == 0)
		{
			maxIndex = list.Count - 1;
		}
		int index = UnityEngine.Random.Range(0, maxIndex + 1);
		T returnItem = list[index];
		list.RemoveAt(index);
		return returnItem;
	}

	public static T PopItemAt<T>(this List<T> list, int index)
	{
		T returnItem = list[index];
		list.RemoveAt(index);
		return returnItem;
	}

	public static T PopItem<T>(this List<T> list)
	{
		// Removes the last item; an empty list gives index -1, and the indexer throws.
		int index = list.Count - 1;
		T returnItem = list[index];
		list.RemoveAt(index);
		return returnItem;
	}

	/// <summary>
	/// Removes and returns the first match; with no match it returns default and leaves the list
	/// unchanged.
	/// </summary>
	public static T PopItem<T>(this List<T> list, System.Predicate<T> predicate)
	{
		for(int i = 0; i < list.Count; ++i)
		{
			T item = list[i];
			if (predicate(item))
			{
				list.RemoveAt(i);
				return item;
			}
		}
		return default(T);
	}

	/// <summary>
	/// Appends itemsToAdd[index] through itemsToAdd[index + count - 1]; a count of 0 adds nothing.
	/// </summary>
	public static void AddRange<T>(this List<T> list, List<T> itemsToAdd, int index, int count)
	{
		for (int i = index; i < index + count; ++i)
		{
			list.Add(itemsToAdd[i]);
		}
	}

	public static bool AreEqual<T>(this List<T> list, List<T> otherList)
		where T : class
	{
		if (list.Count != otherList.Count)
		{
			return false;
		}
		for (int i = 0; i < list.Count; ++i)
		{
			// Under the class constraint, == in generic code is reference equality, even for types
			// that overload it.
			if (list[i] != otherList[i])
			{
				return false;
			}
		}
		return true;
	}
}
