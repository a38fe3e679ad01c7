/*
 * Turns a unit to face a direction in one of three ways: at once, by a root-motion turn animation
 * that is blended onto the exact target rotation, or by a constant-speed rotation for small angles
 * and for whatever is left after the animation. LookAt and LookAtDirection reset the shared turn
 * state. OnAnimatorMove captures the animator's yaw for the frame, LateUpdate applies the rotation
 * and decides when the turn is done, and the following Update fires the callback. A carried unit,
 * if set, gets the same rotation and animator parameters.
 */
using System;
using UnityEngine;

public class TacticsUnitLookAt : MonoBehaviour
{
	[SerializeField] private Animator Animator;

	public bool DoingLookAt
	{
		// Stays true during the constant-speed finishing turn, even after the callback has already
		// fired.
		get { return doingLookAt || finishingTurningAsync; }
	}

	private static int TurnHash = Animator.StringToHash("turning");
	/// <summary>
	/// TurnSpeed * deltaTime is both the per-frame step and the snap threshold, so 180 at 60 fps
	/// gives 3 degrees.
	/// </summary>
	[SerializeField, Tooltip("Turn degrees in one second")] private float TurnSpeed = 180; // Turn Degrees in one second

	private bool doingLookAt;

	//animation stuff
	private Action lookAtTargetCallback;
	private Vector3 targetDirection;
	private Quaternion targetRotation;

	private float initialDeltaAngle;
	/// <summary>
	/// Signed degrees still to turn, with negative meaning left; its sign picks the direction of
	/// the constant-speed turn.
	/// </summary>
	private float remainingDeltaAngle;

	private bool rotateFast;
	private bool finishingTurningAsync;
	private bool finishCompletely;

	//Carrying Character
	private TacticsUnitLookAt carryingUnit;
	/// <summary>
	/// Yaw the animator produced this frame, limited so it never turns past the remaining angle.
	/// </summary>
	private float animationDeltaAngle;

	private bool turnAnimationStarted;
	private bool turningFinished;

	/// <summary>
	/// Highest blend seen in this turn, so the pull toward the target never weakens when
	/// normalizedTime wraps.
	/// </summary>
	float maxBlend;

	public void LookAt(Vector3 target, bool rotateFast, bool finishCompletely, Action callback)
	{
		var lookAtDirection = (target - transform.position).normalized;
		LookAtDirection(lookAtDirection, rotateFast, finishCompletely, callback);
	}

	public void LookAtDirection(Vector3 direction, bool rotateFast, bool finishCompletely, Action callback)
	{
		lookAtTargetCallback = callback;
		targetDirection = direction;
		targetRotation = Quaternion.LookRotation(targetDirection);
		this.rotateFast = rotateFast;
		this.finishCompletely = finishCompletely;
		remainingDeltaAngle = initialDeltaAngle;
		turnAnimationStarted = false;
		turningFinished = false;
		finishingTurningAsync = false;
		doingLookAt = true;
		maxBlend = 0;
		// A slow turn beyond 22.5 degrees plays a turn animation chosen by angle, so -100 gives
		// Left90 (3). Smaller angles only use constant-speed turning.
		if (!rotateFast)
		{
			initialDeltaAngle = GetAngleTowards(targetDirection);
			remainingDeltaAngle = initialDeltaAngle;
			if (Mathf.Abs(initialDeltaAngle) > 22.5f)
			{
				SetRootMotionSpeed(0.0f);
				SetTurnIndex((int)GetTurnIndex(initialDeltaAngle));
			}
			else
			{
				finishingTurningAsync = true;
			}
		}
	}

	public void SetCarryingUnit(TacticsUnitLookAt carryingUnit)
	{
		this.carryingUnit = carryingUnit;
	}

	private enum TurnIndices
	{
		None = 0,
		Left180 = 1,
		Left135 = 2,
		Left90 = 3,
		Left45 = 4,
		Right45 = 5,
		Right90 = 6,
		Right135 = 7,
		Right180 = 8
	}

	void OnAnimatorMove()
	{
		animationDeltaAngle = 0;
		if (doingLookAt && !turningFinished && turnAnimationStarted)
		{
			var animationDelta = Animator.deltaRotation;
			animationDeltaAngle = animationDelta.eulerAngles.y;

			// eulerAngles.y is in 0..360, so 350 becomes -10, a left turn.
			while (animationDeltaAngle > 180)
				animationDeltaAngle -= 360;

			// With 4 degrees remaining and an animation step of 6, only 4 is applied.
			if (Mathf.Abs(animationDeltaAngle) >= Mathf.Abs(remainingDeltaAngle))
			{
				animationDeltaAngle = remainingDeltaAngle;
			}
		}
	}

	void LateUpdate()
	{
		// Runs ahead of the main check so it also turns away the remainder after the animated turn
		// ends. With -30 remaining and a 3 degree step, it turns -3 per frame and snaps once
		// within one step.
		if (finishingTurningAsync)
		{
			var turnRotation = TurnSpeed * Time.deltaTime;
			var currentRotation = turnRotation * Mathf.Sign(remainingDeltaAngle);

			RotateByDeltaAngle(currentRotation);

			remainingDeltaAngle = GetAngleTowards(targetDirection);

			if (Mathf.Abs(remainingDeltaAngle) <= turnRotation)
			{
				finishingTurningAsync = false;
				transform.rotation = targetRotation;
				return;
			}
		}

		if (!doingLookAt || turningFinished)
			return;

		if (rotateFast)
		{
			transform.rotation = targetRotation;
			turningFinished = true;
		}
		else
		{
			var animatorStateInfo = Animator.GetCurrentAnimatorStateInfo(0);
			// Stays 0 until 80% of the clip loop, then rises to 1 at its end; a normalizedTime of
			// 0.9 gives (0.9 - 0.8) / 0.2 = 0.5.
			var blendFactor = Mathf.Clamp01(((animatorStateInfo.normalizedTime % 1) - 0.8f) / blendPercentage);

			bool animationStarted = animatorStateInfo.tagHash == TurnHash;

			if (animationStarted || turnAnimationStarted)
			{
				maxBlend = Mathf.Max(blendFactor, maxBlend);
				RotateByRootMotionDelta(maxBlend);
			}

			remainingDeltaAngle = GetAngleTowards(targetDirection);


			// The turn ends within MinRotation unless finishCompletely is set, or within one step.
			// Resetting the turn index stops the animation and hands the rest to the
			// constant-speed turn.
			if ((!finishCompletely && Mathf.Abs(remainingDeltaAngle) <= MinRotation) ||
				(Mathf.Abs(remainingDeltaAngle) <= TurnSpeed * Time.deltaTime))
			{
				SetTurnIndex(0);
				turningFinished = true;
				finishingTurningAsync = true;
			}
			else if (!turnAnimationStarted && animationStarted)
			{
				turnAnimationStarted = true;
			}
		}
	}

	private void Update()
	{
		if (!doingLookAt)
			return;

		if (turningFinished)
		{
			// The callback and the flag are cleared before it runs, so a LookAt started inside it
			// keeps its own callback and goes on.
			var callback = lookAtTargetCallback;
			lookAtTargetCallback = null;
			doingLookAt = false;
			if (callback != null)
				callback();
		}
	}

	private float GetAngleTowards(Vector3 lookAtDirection)
	{
		// Signed result; GetTurnIndex treats negative as left.
		return MathExtensions.GetAngleTowards(transform.forward, lookAtDirection);
	}

	/// <summary>
	/// Buckets the angle into 45 degree sectors, so 100 gives Right90 and -160 gives Left180.
	/// </summary>
	private TurnIndices GetTurnIndex(float angle)
	{
		if (angle < -157.5f)
		{
			return TurnIndices.Left180;
		}
		else if (angle < -112.5f)
		{
			return TurnIndices.Left135;
		}
		else if (angle < -67.5f)
		{
			return TurnIndices.Left90;
		}
		else if (angle < 0f)
		{
			return TurnIndices.Left45;
		}
		else if (angle <= 67.5f)
		{
			return TurnIndices.Right45;
		}
		else if (angle <= 112.5f)
		{
			return TurnIndices.Right90;
		}
		else if (angle <= 157.5f)
		{
			return TurnIndices.Right135;
		}
		else
		{
			return TurnIndices.Right180;
		}
	}

	private void RotateByRootMotionDelta(float blendFactor)
	{
		var deltaRotation = Quaternion.Euler(0f, animationDeltaAngle, 0f);

		var rotation = transform.rotation * deltaRotation;

		// The animator delta is applied first and then lerped toward the target; at a blend of 1
		// the rotation lands exactly on targetRotation.
		rotation = Quaternion.Lerp(rotation, targetRotation, blendFactor);

		transform.rotation = rotation;
		if (carryingUnit != null)
		{
			carryingUnit.transform.rotation = rotation;
		}
	}

	private void RotateByDeltaAngle(float angle)
	{
		var deltaRotation = Quaternion.Euler(0f, angle, 0f);

		transform.rotation = transform.rotation * deltaRotation;

		if (carryingUnit != null)
		{
			carryingUnit.transform.rotation = transform.rotation;
		}
	}

	private void SetTurnIndex(int value)
	{
		// A value of 0 (None) ends the turn animation on both animators.
		Animator.SetInteger(MecanimParameters.TurnIndex, value);

		if (carryingUnit != null)
		{
			carryingUnit.Animator.SetInteger(MecanimParameters.TurnIndex, value);
		}
	}

	private void SetRootMotionSpeed(float value)
	{
		Animator.SetFloat(MecanimParameters.RootMotionSpeed, value);

		if (carryingUnit != null)
		{
			carryingUnit.Animator.SetFloat(MecanimParameters.RootMotionSpeed, value);
		}
	}

	const float blendPercentage = 0.2f;
	const float MinRotation = 45.0f; // turn minimum angle before stopping the animation
}
