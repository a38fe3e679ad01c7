/*
 * Gives per-body-part injury rules: adjacent parts, bleed-out turns, shot chance, shooting action
 * and hospital days. Each method throws for a value outside Hand, Leg, Torso and Head.
 * GetHospitalDays also throws for Head. The adjacency arrays are shared static instances, so a
 * caller that changes a returned array changes it for every later call.
 */
using System;
using UnityEngine;

public static class InjuryBodyPartsExtensions
{
	private static readonly InjuryBodyParts[] handAdjacents = new InjuryBodyParts[]
	{
		InjuryBodyParts.Head,
		InjuryBodyParts.Torso
	};

	private static readonly InjuryBodyParts[] legAdjacents = new InjuryBodyParts[]
	{
		InjuryBodyParts.Torso
	};

	private static readonly InjuryBodyParts[] torsoAdjacents = new InjuryBodyParts[]
	{
		InjuryBodyParts.Head,
		InjuryBodyParts.Hand,
		InjuryBodyParts.Leg
	};

	private static readonly InjuryBodyParts[] headAdjacents = new InjuryBodyParts[]
	{
		InjuryBodyParts.Torso
	};

	/// <summary>
	/// Adjacency is symmetric: Torso links to Head, Hand and Leg, and each of those links back to
	/// Torso. Hand also lists Head.
	/// </summary>
	public static InjuryBodyParts[] GetAdjacentParts(this InjuryBodyParts bodyPart)
	{
		if (bodyPart != InjuryBodyParts.Hand)
		{
			if (bodyPart == InjuryBodyParts.Leg)
			{
				return InjuryBodyPartsExtensions.legAdjacents;
			}
			if (bodyPart == InjuryBodyParts.Torso)
			{
				return InjuryBodyPartsExtensions.torsoAdjacents;
			}
			if (bodyPart == InjuryBodyParts.Head)
			{
				return InjuryBodyPartsExtensions.headAdjacents;
			}
			throw new Exception("Invalid body part: " + bodyPart);
		}
		else
		{
			return InjuryBodyPartsExtensions.handAdjacents;
		}
	}

	public static int GetBloodLossTurns(this InjuryBodyParts bodyPart, bool isEnemy)
	{
		// Enemies bleed out in half the turns only when the current tactics id is PoliceStation.
		// For example, a torso wound gives an enemy 3 turns there instead of 6.
		bool bleedsFaster = isEnemy && GameManager.State.Tactics.Id == "PoliceStation";
		switch (bodyPart)
		{
		case InjuryBodyParts.Hand:
			if (bleedsFaster)
			{
				return 4;
			}
			return 8;
		case InjuryBodyParts.Leg:
			if (bleedsFaster)
			{
				return 4;
			}
			return 8;
		case InjuryBodyParts.Torso:
			if (bleedsFaster)
			{
				return 3;
			}
			return 6;
		case InjuryBodyParts.Head:
			// Head returns 0 whatever isEnemy is.
			return 0;
		default:
			throw new Exception("Invalid body part: " + bodyPart);
		}
	}

	/// <summary>
	/// Returns a fixed probability per part, from 0.4 for the head up to 0.8 for the leg.
	/// </summary>
	public static float GetShotChance(this InjuryBodyParts bodyPart)
	{
		switch (bodyPart)
		{
		case InjuryBodyParts.Hand:
			return 0.6f;
		case InjuryBodyParts.Leg:
			return 0.8f;
		case InjuryBodyParts.Torso:
			return 0.7f;
		case InjuryBodyParts.Head:
			return 0.4f;
		default:
			throw new Exception("Invalid body part: " + bodyPart);
		}
	}

	public static TacticsActions GetAction(this InjuryBodyParts bodyPart)
	{
		switch (bodyPart)
		{
		case InjuryBodyParts.Hand:
			return TacticsActions.ShootHand;
		case InjuryBodyParts.Leg:
			return TacticsActions.ShootLeg;
		case InjuryBodyParts.Torso:
			return TacticsActions.ShootTorso;
		case InjuryBodyParts.Head:
			return TacticsActions.ShootHead;
		default:
			throw new Exception("Invalid body part: " + bodyPart);
		}
	}

	public static int GetHospitalDays(this InjuryBodyParts bodyPart)
	{
		switch (bodyPart)
		{
		case InjuryBodyParts.Hand:
		case InjuryBodyParts.Leg:
			return 4;
		case InjuryBodyParts.Torso:
			return 6;
		// Head has no case here, so it reaches the throw like an unknown value.
		default:
			throw new Exception("Invalid body part: " + bodyPart);
		}
	}
}
