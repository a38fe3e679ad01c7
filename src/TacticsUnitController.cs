/*
 * Moves a tactics unit along a list of grid cells, turning, walking or running with root motion,
 * and playing a climb animation across fences, open windows and low walls. FollowPath starts
 * FollowCoroutine, which splits the cells at each climbable edge: straight stretches run node by
 * node through a SmoothPath, and each climbable step runs through ClimbWallCoroutine.
 * OnAnimatorMove applies the Animator's root motion along desiredDirection and uses up
 * distanceToGoal; the coroutines wait for that distance to reach zero. A caller callback hears
 * about each new cell and can stop the walk, and pathEndCallback reports where the walk ended. A
 * carried unit copies the changes made through the Set helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TacticsUnitController : MonoBehaviour
{
	[SerializeField]
	TacticsUnitLookAt LookAtController;
	[SerializeField]
	float WalkSpeed = 2f;
	[SerializeField]
	float RunSpeed = 6f;
	[SerializeField]
	float Acceleration = 8f;
	[SerializeField]
	Animator Animator;

	/// <summary>
	/// Reused for every straight piece; each piece re-initializes it.
	/// </summary>
	SmoothPath path = new SmoothPath();
	Battle battle;
	CharacterAnimation animationLibrary;
	TacticsUnit unit;
	Func<CellData, CellData, bool> canMoveFast;
	Func<CellData, CellData, PathActions> newCellCallback;
	Action<CellData, PathActions> pathEndCallback;
	/// <summary>
	/// Reused across calls to work out the facing the unit should take at the destination.
	/// </summary>
	UnitCover tempCover;
	/// <summary>
	/// Animator of the unit whose transform and movement parameters copy this one's.
	/// </summary>
	Animator carryingUnit = null;
	bool doingRotationRootMotion;
	bool isRunning;
	/// <summary>
	/// Saved when a cell callback stops the walk, so a later continuing call can resume running.
	/// </summary>
	bool wasRunning;
	CellData currentCell;
	CellData lastUpdatingCell = null;
	PathActions currentAction = PathActions.Continue;
	/// <summary>
	/// True only while FollowPathSingleMoveCoroutine runs; it lets OnAnimatorMove move the unit.
	/// </summary>
	bool moving;
	/// <summary>
	/// Captured on the first frame inside StoppingDistance, so deceleration scales from the speed
	/// the unit had then.
	/// </summary>
	float? speedBeforeStopping = null;
	Vector3 desiredDirection;
	float desiredSpeed;
	/// <summary>
	/// Remaining straight distance to the current node; OnAnimatorMove uses it up, and FollowPath
	/// can zero it.
	/// </summary>
	float distanceToGoal;

	const float StoppingDistance = 0.5f;
	/// <summary>
	/// Floor for deceleration so the unit keeps moving until it reaches the node, for example 6 *
	/// (0.01 / 0.5) = 0.12 is raised to 0.51.
	/// </summary>
	const float MinSpeed = 0.51f;

	public bool FollowingPath { get; private set; }

	public bool DoingLookAtTarget { get { return LookAtController.DoingLookAt; } }

	public bool Climbing { get; private set; }

	static int climbingTagHash = Animator.StringToHash("climbing");

	public float DistanceMoved { get; private set; }

	public void Initialize(Battle battle, CharacterAnimation animationLibrary, TacticsUnit unit)
    {
		this.battle = battle;
		this.animationLibrary = animationLibrary;
		this.unit = unit;
    }

	public void LookAtPosition(Vector3 target, bool rotateFast, bool finishCompletely, Action callback)
    {
        LookAtController.LookAt(target, rotateFast, finishCompletely, callback);
    }

	/// <summary>
	/// Returns at once; the walk runs as a coroutine. A continuing call keeps DistanceMoved and
	/// turns running back on if the unit was running when it stopped. Otherwise both are reset.
	/// </summary>
	public void FollowPath(List<CellData> cells, bool shouldRun, bool isCop, Func<CellData, CellData, bool> canMoveFast, Func<CellData, CellData, PathActions> newCellCallback, Action<CellData, PathActions> pathEndCallback, bool continuing)
	{
		this.canMoveFast = canMoveFast;
		this.newCellCallback = newCellCallback;
		this.pathEndCallback = pathEndCallback;
		FollowingPath = true;

		if (continuing)
        {
            if (wasRunning)
            {
				shouldRun = true;
            }
        }
        else
        {
			wasRunning = isRunning = false;
			DistanceMoved = 0.0f;
        }

		currentAction = PathActions.Continue;

        if (tempCover == null)
        {
			tempCover = new UnitCover(null, battle);
        }

        // We need the destination to figure out the suggested direction once we reach our goal.
        var destination = cells[cells.Count - 1];
		// Needs at least two cells; the last step's direction feeds the cover check that picks the
		// final facing.
		var previousDestination = cells[cells.Count - 2];
		var movementDirection = (destination.PositionWorldSpace3D - previousDestination.PositionWorldSpace3D).normalized;
		tempCover.UpdateForPosition(destination.PositionX, destination.PositionY, movementDirection, isCop, true);

		StartCoroutine(FollowCoroutine(cells, shouldRun, continuing, tempCover.SuggestedDirection));
	}

	public void SetCarryingUnit(TacticsUnitController carryingUnit)
    {
		this.carryingUnit = carryingUnit != null ? carryingUnit.Animator : null;
		LookAtController.SetCarryingUnit(carryingUnit != null ? carryingUnit.LookAtController : null);
    }

	/// <summary>
	/// Replaces the Animator's own root-motion handling; nothing moves while time is stopped.
	/// </summary>
	void OnAnimatorMove()
    {
        if (Time.deltaTime == 0.0f)
        {
			return;
        }

		if (Climbing)
        {
			var previousForward = transform.forward;
			// While climbing, the full root-motion delta is applied, including height.
			SetPosition(transform.position + Animator.deltaPosition);
        }
		else if (moving)
        {
			// While walking, only the length of the delta is used, along desiredDirection and
			// capped by distanceToGoal. For example, 0.3 left with a delta of 0.5 moves 0.3 and
			// sets the distance to zero, which ends the single move.
			var movement = Animator.deltaPosition;
			var distance = movement.magnitude;
			if (distance > distanceToGoal)
            {
				distance = distanceToGoal;
				distanceToGoal = 0.0f;
			}
			else
            {
				distanceToGoal -= distance;
            }

			if (distance > 0.0f)
            {
				SetPosition(transform.position + desiredDirection * distance);
            }
        }
	}

	/// <summary>
	/// When GetPathEndOnClimb returns startIndex, the step from startIndex to startIndex+1 is
	/// climbed on its own. Otherwise the cells up to the returned index are walked as one smooth
	/// piece. The loop ends at the last cell or when a cell callback returns anything but Continue.
	/// </summary>
	IEnumerator FollowCoroutine(List<CellData> cells, bool shouldRun, bool continuing, Vector3 destinationDirection)
    {
		int startIndex = 0;
		int endIndex = 0;

		currentCell = cells[0];
		lastUpdatingCell = null;

		do
        {
			EdgeTypes edge;
			endIndex = GetPathEndOnClimb(cells, startIndex, out edge);

			if (endIndex == startIndex)
            {
				var start = cells[startIndex].PositionWorldSpace3D;
				var goal = (cells[startIndex + 1]).PositionWorldSpace3D;
				PrepareToMoveToNewCell(cells[startIndex + 1]);
                yield return StartCoroutine(LookAtCoroutine(goal, canMoveFast(cells[startIndex], cells[startIndex])));

				// After a climb, the unit faces the final direction if it landed on the last cell,
				// and otherwise faces the next cell.
				Vector3? dir = null;
                if (startIndex + 1 == cells.Count - 1)
                {
					dir = destinationDirection;
                }
                else
                {
					dir = (cells[startIndex + 2].PositionWorldSpace3D - cells[startIndex + 1].PositionWorldSpace3D).normalized;
                }

                yield return StartCoroutine(ClimbWallCoroutine(start, goal, edge, canMoveFast(cells[startIndex], cells[startIndex + 1]), dir));

				var previousCell = currentCell;
				currentCell = cells[startIndex + 1];

				currentAction = newCellCallback(previousCell, currentCell);
				if (currentAction != PathActions.Continue)
                {
					wasRunning = isRunning;
					break;
                }

				startIndex++;
            }
			else
            {
				// A continuing walk skips the initial turn because the unit is already heading
				// along the path.
				if (!continuing)
                {
					yield return StartCoroutine(LookAtCoroutine(cells[startIndex + 1].PositionWorldSpace3D, canMoveFast(cells[startIndex], cells[startIndex])));
                }

				path.Initialize(cells, 2, startIndex, endIndex);
                // isRunning becomes true if either flag is set, but RunSpeed is chosen only when
                // shouldRun was requested or forced by a continuing call.
                isRunning = shouldRun || wasRunning;
                float maxSpeed = (shouldRun && isRunning) ? RunSpeed : WalkSpeed;

				Vector3? dir = null;
				// Only the piece that ends on the last cell gets a final facing.
				if (endIndex == cells.Count - 1)
				{
					dir = destinationDirection;
				}

				yield return StartCoroutine(FollowPathPieceCoroutine(path, maxSpeed, dir));

                if (currentAction != PathActions.Continue)
                {
					break;
                }

				startIndex = endIndex;
            }
		}
		while (startIndex < cells.Count - 1 && endIndex < cells.Count - 1);

		// The final turn happens only when the whole path was walked, not when a callback stopped
		// it.
		if (currentAction == PathActions.Continue)
        {
			yield return LookAtCoroutine(transform.position + destinationDirection, canMoveFast(currentCell, currentCell));
        }

		FollowingPath = false;

		// The field is cleared before the call, so a callback that starts a new path keeps its own
		// end callback.
		var finishCallback = pathEndCallback;
		pathEndCallback = null;
		finishCallback?.Invoke(currentCell, currentAction);
	}

	/// <summary>
	/// Waits until the look-at controller reports completion through the callback.
	/// </summary>
	IEnumerator LookAtCoroutine(Vector3 target, bool rotateFast)
    {
		bool finished = false;
		LookAtPosition(target, rotateFast, false, () => finished = true);

		while (!finished)
        {
			yield return null;
        }
	}

	/// <summary>
	/// Returns the index of the first cell from startIndex whose edge to the next cell is
	/// climbable, or the last index if there is none. For cells 0..4 with a fence between 2 and 3,
	/// this gives 2 from start 0 and 2 from start 2. In the second case the step is climbed.
	/// </summary>
	int GetPathEndOnClimb(List<CellData> cells, int startIndex, out EdgeTypes edge)
    {
		edge = EdgeTypes.None;
		int endIndex = cells.Count - 1;

		for (int i = startIndex; i < cells.Count - 1; i++)
        {
			var start = cells[i];
			var end = cells[i + 1];

			edge = battle.grid.GetEdgeBetweenCells(start.PositionX, start.PositionY, end.PositionX, end.PositionY);

			if (edge == EdgeTypes.LowFence || edge == EdgeTypes.MidFence || edge == EdgeTypes.WindowOpen || edge == EdgeTypes.LowWall)
			{
				endIndex = i;
				break;
			}
		}

		return endIndex;
	}

	/// <summary>
	/// A fast move jumps straight to the goal with no animation and adds no distance. Otherwise the
	/// unit snaps to the start, waits for a state tagged "climbing", and sets Climbing so
	/// OnAnimatorMove applies root motion. When a facing is given, it blends rotation after the
	/// first animation callback and pulls position toward the goal after the second.
	/// </summary>
	IEnumerator ClimbWallCoroutine(Vector3 start, Vector3 goal, EdgeTypes edgeType, bool moveFast, Vector3? destinationDirection)
    {
		if (moveFast)
        {
			SetPosition(goal);
			yield break;
        }

		SetPosition(start);

		var rotationBlend = false;
		var positionBlend = false;

		animationLibrary.StartClimbing(edgeType == EdgeTypes.MidFence, () => rotationBlend = true, () => positionBlend = true);

		while (Animator.GetCurrentAnimatorStateInfo(0).tagHash != climbingTagHash)
        {
			yield return 0;
        }

		Climbing = true;

		if (destinationDirection != null)
		{
            while (!rotationBlend)
            {
				yield return null;
            }

			Quaternion destinationRotation = Quaternion.LookRotation(destinationDirection.Value);

			while (Animator.GetCurrentAnimatorStateInfo(0).tagHash == climbingTagHash)
            {
                if (rotationBlend)
                {
                    SetRotation(Quaternion.Lerp(transform.rotation, destinationRotation, Time.deltaTime * 3.0f));
                }

				if (positionBlend)
                {
					SetPosition(Vector3.Lerp(transform.position, goal, Time.deltaTime * 30.0f));
				}
				yield return null;
            }
		}

		while (Animator.GetCurrentAnimatorStateInfo(0).tagHash == climbingTagHash)
        {
			yield return 0;
        }

		Climbing = false;
		// A climb counts as one cell of distance.
		DistanceMoved += CellData.CellSize;
		yield return null;
	}

	/// <summary>
	/// At each node after the first that maps to a cell, the unit reports that cell. A result other
	/// than Continue snaps it onto the cell with speed zero and ends the piece. Fast moves jump
	/// from node to node, and the others walk each segment with FollowPathSingleMoveCoroutine.
	/// </summary>
	IEnumerator FollowPathPieceCoroutine(SmoothPath path, float maxSpeed, Vector3? destinationDirection)
	{
		Vector3 destination = path[path.Count - 1];

		Vector3 start = Vector3.zero;
		Vector3 goal = Vector3.zero;
        Vector3? next = null;

		int nodeIndex = 0;



		bool shouldMoveFast = false;

		while (true)
        {
			if (nodeIndex > 0)
            {
				var nextCell = path.GetCellForIndex(nodeIndex);

				if (nextCell != null)
				{
					var previousCell = currentCell;
					currentCell = nextCell;

					currentAction = newCellCallback(previousCell, currentCell);
					if (currentAction != PathActions.Continue)
					{
						wasRunning = isRunning;
						SetRootMotionSpeed(0.0f);
						SetPosition(nextCell.PositionWorldSpace3D);
						yield break;
					}

					shouldMoveFast = canMoveFast(previousCell, currentCell);
				}
			}
            else
            {
				shouldMoveFast = canMoveFast(currentCell, currentCell);
            }

			nodeIndex++;

			if (nodeIndex < path.Count)
			{
				start = path[nodeIndex - 1];
				goal = path[nodeIndex];

				if (nodeIndex < path.Count - 1)
                {
					next = path[nodeIndex + 1];
                }
                else
                {
					next = null;
                }
			}
			else
			{
				break;
			}

			// lastUpdatingCell makes sure each upcoming cell is prepared only once, even across
			// several nodes.
			var upcomingCell = path.GetNextCellForIndex(nodeIndex - 1);
			if (upcomingCell != null && upcomingCell != lastUpdatingCell)
			{
				lastUpdatingCell = upcomingCell;
				PrepareToMoveToNewCell(upcomingCell);
			}

			if (shouldMoveFast)
			{
				SetPosition(goal);
				SetRotation(Quaternion.LookRotation((goal - start).normalized));
			}
			else
			{
				yield return StartCoroutine(FollowPathSingleMoveCoroutine(start, goal, next, destinationDirection, maxSpeed));
			}

			// Counts the straight node-to-node distance, including jumps.
			DistanceMoved += Vector3.Distance(start, goal);
		}

		// Ends exactly on the destination with the animator speed at zero.
		SetRootMotionSpeed(0.0f);
		SetPosition(destination);
	}

	IEnumerator FollowPathSingleMoveCoroutine(Vector3 start, Vector3 goal, Vector3? next, Vector3? destinationDirection, float maxSpeed)
    {
        var position = transform.position;
        // Measured from the current position rather than start, so any leftover offset from the
        // previous segment is absorbed.
        var toNode = goal - position;

        distanceToGoal = toNode.magnitude;
        var direction = toNode / distanceToGoal;
        desiredDirection = direction;

        Quaternion destinationRotation = Quaternion.identity;
        bool willDoDestinationRotation = false;

        // Only the last node of a piece that has a final facing turns toward it, starting inside
        // StoppingDistance; from then on, turning toward the path is disabled.
        if (next == null && destinationDirection != null)
        {
            destinationRotation = Quaternion.LookRotation(destinationDirection.Value);
            willDoDestinationRotation = true;
        }

        moving = true;
        bool doingDestinationRotation = false;

		do
        {
            if (willDoDestinationRotation)
            {
                if (!doingDestinationRotation &&
                    distanceToGoal <= StoppingDistance)
                {
                    doingDestinationRotation = true;
                }

                if (doingDestinationRotation)
                {
                    SetRotation(Quaternion.Lerp(transform.rotation, destinationRotation, Time.deltaTime * 3.0f));
                }
            }

            FollowPath(start, goal, next, maxSpeed, !doingDestinationRotation);

			yield return null;
        }
        while (distanceToGoal > 0);

        moving = false;
    }

    /// <summary>
    /// Speeds up by Acceleration per second, capped at maxSpeed, while another node follows or the
    /// goal is farther than StoppingDistance. For example, 8 * 0.02 s adds 0.16 per frame and
    /// reaches walk speed 2 in 0.25 s. Near the last node, speed drops in proportion to the
    /// remaining distance.
    /// </summary>
    void FollowPath(Vector3 start, Vector3 goal, Vector3? next, float maxSpeed, bool canRotate)
	{
        if (next != null || distanceToGoal > StoppingDistance)
        {
            speedBeforeStopping = null;
            desiredSpeed += Acceleration * Time.deltaTime;
            if (desiredSpeed > maxSpeed)
            {
                desiredSpeed = maxSpeed;
            }
        }
        else
        {
			if (speedBeforeStopping == null)
			{
				speedBeforeStopping = desiredSpeed;
			}

            var slowDownRatio = distanceToGoal / StoppingDistance;
            desiredSpeed = Mathf.Clamp(speedBeforeStopping.Value * slowDownRatio, MinSpeed, maxSpeed);

			// Closer than 0.01, the unit snaps onto the goal and stops, which ends the single
			// move.
			if (distanceToGoal < 0.01f)
            {
				distanceToGoal = 0.0f;
				desiredDirection = Vector3.zero;
				desiredSpeed = 0.0f;

				SetPosition(goal);
			}
        }

        if (canRotate && distanceToGoal > 0.0f)
        {
            // Turns toward the segment direction at 10 × deltaTime per frame; no turn is made once
            // the goal is reached.
            SetRotation(Quaternion.Lerp(transform.rotation, Quaternion.LookRotation((goal - start).normalized), Time.deltaTime * 10.0f));
        }

        SetRootMotionSpeed(desiredSpeed);
    }

    /// <summary>
    /// Only Cop units start a fog-of-war update around the cell they are about to enter.
    /// </summary>
    void PrepareToMoveToNewCell(CellData cell)
    {
		var cop = unit as Cop;
		if (cop != null)
        {
			battle.Battleground.FogOfWar.StartUpdatingForCop(cop, cell.PositionX, cell.PositionY, 2, true);
        }
    }

	void SetPosition(Vector3 position)
    {
		transform.position = position;

        if (carryingUnit != null)
        {
			// The carried unit is placed 0.05 above this unit's position.
			carryingUnit.transform.position = position + new Vector3(0, 0.05f, 0);
		}
	}

	void SetRotation(Quaternion rotation)
    {
		transform.rotation = rotation;

		if (carryingUnit != null)
		{
			carryingUnit.transform.rotation = rotation;
		}
	}

	void SetTurnIndex(int value)
    {
		Animator.SetInteger(MecanimParameters.TurnIndex, value);

		if (carryingUnit != null)
		{
			carryingUnit.SetInteger(MecanimParameters.TurnIndex, value);
		}
	}

	void SetRootMotionSpeed(float value)
    {
		Animator.SetFloat(MecanimParameters.RootMotionSpeed, value);

		if (carryingUnit != null)
        {
			carryingUnit.SetFloat(MecanimParameters.RootMotionSpeed, value);
        }
	}
}
