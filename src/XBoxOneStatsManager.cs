/*
 * Stats entry point that returns without doing anything when called.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class XBoxOneStatsManager
{
	public static void UpdateStats()
	{
	}
}
