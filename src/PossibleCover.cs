/*
 * Scores one candidate cell for a unit. It counts the opponents that can shoot the cell, the
 * opponents that can be shot from it and the opponents that see it without cover, and adds a
 * distance. Initialize queries the battleground for these values and computes Score. CompareTo
 * orders candidates by Score in ascending order, so sorting puts the lowest score first. ToString
 * and LogThis print the parts that make up the score.
 */
using System;
using UnityEngine;

internal class PossibleCover : IComparable<PossibleCover> {
    public string ScoreLable {
        get {
            // One decimal place; for example 3.14 shows as "3.1".
            return string.Format("{0:0.0}", Score);
        }
    }

    public CellData Cell;
    public float Score;

    public void Initialize(Battleground battleground, TacticsUnit unit, CellData cell, bool passive) {
        Cell = cell;

        canShootThis = battleground.GetOpponentsThatCanShootPosition(unit, cell.PositionX, cell.PositionY, false).Count;
        CanBeShotFromThis = battleground.GetOpponentsThatCanBeShotFromPosition(unit, cell.PositionX, cell.PositionY).Count;
        canSeeThisWithoutCover = battleground.GetOpponentsThatSeePositionWithoutCover(unit, cell.PositionX, cell.PositionY).Count;

        closestOpponent = battleground.GetNearestOpponent(unit, cell.PositionX, cell.PositionY, true);
        // When no opponent is found, the distance keeps its previous value, which is 0 on a new
        // instance.
        if (closestOpponent != null) {
            distanceToClosestOpponent = Vector2.Distance(closestOpponent.GridWorldPosition2D, cell.PositionWorldSpace2D);
        }

        var distanceToUnit = Vector2.Distance(unit.GridWorldPosition2D, cell.PositionWorldSpace2D);

        // Passive scoring measures the distance from the unit itself, active scoring from the
        // nearest opponent. Distance 4, two opponents that can shoot the cell, none that see it
        // without cover and one that can be shot gives 4 + 20 + 0 - 5 = 19.
        if (passive) {
            Score = distanceToUnit + this.canShootThis * 10 + this.canSeeThisWithoutCover * 10 - this.CanBeShotFromThis * 5;
        }
        else {
            Score = distanceToClosestOpponent + this.canShootThis * 10 + this.canSeeThisWithoutCover * 10 - this.CanBeShotFromThis * 5;
        }
    }

    private int canShootThis;
    private int canSeeThisWithoutCover;
    public int CanBeShotFromThis;

    private TacticsUnit closestOpponent;
    private float distanceToClosestOpponent;

    public void LogThis() {
        Debug.LogFormat(ToString());
    }

    public override string ToString() {
        return string.Format("Cover -- canShootThis: {0}  " +
            "CanBeShotFromThis: {1}  " +
            "canSeeThisWithoutCover: {2}  " +
            "distanceToClosestOpponent: {3}  " +
            "score: {4}",
            canShootThis,
            CanBeShotFromThis,
            canSeeThisWithoutCover,
            distanceToClosestOpponent,
            Score
            );
    }

    public int CompareTo(PossibleCover other) {
        // Compares the scores directly, so close scores still order correctly. This throws if other is
        // null.
        return this.Score.CompareTo(other.Score);
    }
}
