/*
 * Adds nothing to TacticsObject, so it keeps the base grid, fading and cell-blocking behaviour.
 */
using UnityEngine;

public class TacticsInteractible : TacticsObject
{
}
