/*
 * Two team sides, with Player as the default value 0.
 */
using UnityEngine;

public enum TeamSide
{
	Player,
	Enemy
}
