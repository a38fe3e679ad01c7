/*
 * Holds one MecanimParameter for each Animator parameter the characters use, and hashes each name
 * once when the class is first used. Callers pass these fields where Animator methods expect an
 * int id, relying on MecanimParameter's implicit conversion; TacticsUnitController does this for
 * TurnIndex and RootMotionSpeed. Each string must match the parameter name in the Animator
 * controller exactly, since only the hash is sent, and a misspelled name hashes to an id no
 * parameter has.
 */
using UnityEngine;

public static class MecanimParameters
{
	/// <summary>
	/// Static readonly fields are created in declaration order when the class is first used; none
	/// depends on another.
	/// </summary>
	public static readonly MecanimParameter CoverIndex = new MecanimParameter("CoverIndex");

	public static readonly MecanimParameter IsInLowCover = new MecanimParameter("IsInLowCover");

	public static readonly MecanimParameter StartLooking = new MecanimParameter("StartLooking");

	public static readonly MecanimParameter StopLooking = new MecanimParameter("StopLooking");

	public static readonly MecanimParameter Shoot = new MecanimParameter("Shoot");

	public static readonly MecanimParameter ShootAnimIndex = new MecanimParameter("ShootAnimIndex");

	public static readonly MecanimParameter ShootOutLeft = new MecanimParameter("ShootOutLeft");

	public static readonly MecanimParameter ShootOutRight = new MecanimParameter("ShootOutRight");

	public static readonly MecanimParameter ShootUpLeft = new MecanimParameter("ShootUpLeft");

	public static readonly MecanimParameter ShootUpRight = new MecanimParameter("ShootUpRight");

	public static readonly MecanimParameter Reload = new MecanimParameter("Reload");

	public static readonly MecanimParameter IsMultipleShots = new MecanimParameter("IsMultipleShots");

	public static readonly MecanimParameter StartAiming = new MecanimParameter("StartAiming");

	public static readonly MecanimParameter StopAiming = new MecanimParameter("StopAiming");

	public static readonly MecanimParameter KnifeAttack = new MecanimParameter("KnifeAttack");

	public static readonly MecanimParameter KnifeAttackBack = new MecanimParameter("KnifeAttackBack");

	public static readonly MecanimParameter BatonAttack = new MecanimParameter("BatonAttack");

	public static readonly MecanimParameter ShockerAttack = new MecanimParameter("ShockerAttack");

	public static readonly MecanimParameter PepperSprayAttack = new MecanimParameter("PepperSprayAttack");

	public static readonly MecanimParameter TaserAttack = new MecanimParameter("TaserAttack");

	public static readonly MecanimParameter GrenadeAttack = new MecanimParameter("GrenadeAttack");

	public static readonly MecanimParameter ClimbLow = new MecanimParameter("ClimbLow");

	public static readonly MecanimParameter ClimbMid = new MecanimParameter("ClimbMid");

	public static readonly MecanimParameter InjuryHand = new MecanimParameter("InjuryHand");

	/// <summary>
	/// A plain int rather than a hashed MecanimParameter, so it is passed through as is with no
	/// name lookup.
	/// </summary>
	public static readonly int HandInjuryLayer = 1;

	public static readonly MecanimParameter InjuryLeg = new MecanimParameter("InjuryLeg");

	public static readonly MecanimParameter InjuryTorso = new MecanimParameter("InjuryTorso");

	public static readonly MecanimParameter BeginStun = new MecanimParameter("BeginStun");

	public static readonly MecanimParameter EndStun = new MecanimParameter("EndStun");

	public static readonly MecanimParameter Arrest = new MecanimParameter("Arrest");

	public static readonly MecanimParameter FinishArrest = new MecanimParameter("FinishArrest");

	public static readonly MecanimParameter Surrender = new MecanimParameter("Surrender");

	public static readonly MecanimParameter Death = new MecanimParameter("Death");

	public static readonly MecanimParameter Headshot = new MecanimParameter("Headshot");

	public static readonly MecanimParameter StandUp = new MecanimParameter("StandUp");

	public static readonly MecanimParameter SitDown = new MecanimParameter("SitDown");

	/// <summary>
	/// The field name differs from the Animator parameter, which is "Speed"; TacticsUnitController
	/// sets it as a float while moving, on its own Animator and on any carried unit's.
	/// </summary>
	public static readonly MecanimParameter RootMotionSpeed = new MecanimParameter("Speed");

	/// <summary>
	/// Set as an integer by TacticsUnitController on both its own Animator and a carried unit's.
	/// </summary>
	public static readonly MecanimParameter TurnIndex = new MecanimParameter("TurnIndex");

	public static readonly MecanimParameter IsCarryingBody = new MecanimParameter("IsCarryingBody");

	public static readonly MecanimParameter IsBeingCarried = new MecanimParameter("IsBeingCarried");

	public static readonly MecanimParameter ThrowBody = new MecanimParameter("ThrowBody");

	public static readonly MecanimParameter ThrowBodyInPlace = new MecanimParameter("ThrowBodyInPlace");

	public static readonly MecanimParameter Interact = new MecanimParameter("Interact");

	public static readonly MecanimParameter BreakWindow = new MecanimParameter("BreakWindow");

	public static readonly MecanimParameter BreakDoor = new MecanimParameter("BreakDoor");

	public static readonly MecanimParameter OpenDoor = new MecanimParameter("OpenDoor");

	public static readonly MecanimParameter IsOnFreeze = new MecanimParameter("IsOnFreeze");

	public static readonly MecanimParameter Radio = new MecanimParameter("Radio");

	public static readonly MecanimParameter PickUpBox = new MecanimParameter("PickUpBox");

	public static readonly MecanimParameter PutDownBox = new MecanimParameter("PutDownBox");

	/// <summary>
	/// The code refers to this as ThrowBox, but it is bound to the Animator parameter "DropBox", so
	/// searches by either name must cover both.
	/// </summary>
	public static readonly MecanimParameter ThrowBox = new MecanimParameter("DropBox");

	public static readonly MecanimParameter IsHoldingBox = new MecanimParameter("IsHoldingBox");

	public static readonly MecanimParameter PlayIdle = new MecanimParameter("PlayIdle");

	public static readonly MecanimParameter IdleIndex = new MecanimParameter("IdleIndex");
}
