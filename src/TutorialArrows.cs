/*
 * Tutorial arrow placements, with None at 0 and the others numbered 1 to 10.
 */
using UnityEngine;

public enum TutorialArrows
{
    None,
    Top,
    TopLeft,
    BottomLeft,
    Right,
    Left,
    BottomLeftDiagonal,
    BottomRightDiagonal,
    TopRightDiagonal,
    Bottom,
    TopLeftDiagonal
}
