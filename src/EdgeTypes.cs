/*
 * Gives the two edge directions (S is 0, W is 1) and the tile edge kinds. Each edge kind has an
 * explicit number, and the numbers are not in declaration order: LowWall is 9.
 */
using UnityEngine;

[System.Serializable]
public enum EdgeDirection
{
	S = 0,
	W = 1
}

public enum EdgeTypes
{
	None = 0,
	Wall = 1,
	LowWall = 9,
	LowBlockage = 2,
	LowFence = 5,
	MidFence = 6,
	HighFence = 7,
	HighBlockage = 8,
	WindowOpen = 3,
	WindowClosed = 10,
	DoorOpen = 4,
	DoorClosed = 11,
	WindowFence = 12
}
