/*
 * Classifies tactics skills as passive or active, gives each a cooldown, maps it to an action and
 * decides from a cop's stats whether the cop has it. IsPassive, GetCoolDown and CopHasSkill each
 * cover the same 24 skills and throw for any other value. GetAction uses arithmetic instead of a
 * switch, so it never throws.
 */
using System;

public static class TacticsSkillsExtensions
{
	public static bool IsPassive(this TacticsSkills skill)
	{
		switch (skill)
		{
		case TacticsSkills.ForceOpen:
		case TacticsSkills.LockPick:
		case TacticsSkills.Triangulation:
		case TacticsSkills.MoveHidden:
		case TacticsSkills.MultipleGunshots:
		case TacticsSkills.Patience:
		case TacticsSkills.Overwatch:
		case TacticsSkills.AimedShot:
		case TacticsSkills.OrderToSurrender:
		case TacticsSkills.Interrogate:
		case TacticsSkills.PostponeTheEnd:
		case TacticsSkills.MisterFreeze:
			return false;
		case TacticsSkills.HeavyHitter:
		case TacticsSkills.CrossFences:
		case TacticsSkills.CarryFar:
		case TacticsSkills.SeeAndDisarmTraps:
		case TacticsSkills.SeeFar:
		case TacticsSkills.SilentShooter:
		case TacticsSkills.AllCoversFull:
		case TacticsSkills.Ninja:
		case TacticsSkills.Evasion:
		case TacticsSkills.MoveFar:
		case TacticsSkills.BetterShot:
		case TacticsSkills.AdrenalineRush:
			return true;
		default:
			throw new Exception("Invalid skill: " + skill);
		}
	}

	/// <summary>
	/// Every passive skill has cooldown 0. Among the active skills, ForceOpen, LockPick,
	/// MultipleGunshots and Overwatch also have 0, and the other eight have 1.
	/// </summary>
	public static int GetCoolDown(this TacticsSkills skill)
	{
		switch (skill)
		{
		case TacticsSkills.ForceOpen:
		case TacticsSkills.LockPick:
		case TacticsSkills.MultipleGunshots:
		case TacticsSkills.Overwatch:
		case TacticsSkills.HeavyHitter:
		case TacticsSkills.CrossFences:
		case TacticsSkills.CarryFar:
		case TacticsSkills.SeeAndDisarmTraps:
		case TacticsSkills.SeeFar:
		case TacticsSkills.SilentShooter:
		case TacticsSkills.AllCoversFull:
		case TacticsSkills.Ninja:
		case TacticsSkills.Evasion:
		case TacticsSkills.MoveFar:
		case TacticsSkills.BetterShot:
		case TacticsSkills.AdrenalineRush:
			return 0;
		case TacticsSkills.Triangulation:
		case TacticsSkills.MoveHidden:
		case TacticsSkills.Patience:
		case TacticsSkills.AimedShot:
		case TacticsSkills.OrderToSurrender:
		case TacticsSkills.Interrogate:
		case TacticsSkills.PostponeTheEnd:
		case TacticsSkills.MisterFreeze:
			return 1;
		default:
			throw new Exception("Invalid skill: " + skill);
		}
	}

	public static TacticsActions GetAction(this TacticsSkills skill)
	{
		// This relies on TacticsActions listing the skill actions in the same order as
		// TacticsSkills, offset by 17. For example, a skill whose value is 2 maps to action value
		// 19. Reordering either enum silently breaks the mapping, and no range check is made.
		return (TacticsActions)((int)skill + 16 + 1);
	}

	/// <summary>
	/// Each skill needs one stat to reach a threshold from 1 to 3, checked against the cop's
	/// current stats on every call. For example, a cop with Stealth 2 has MoveHidden, AllCoversFull
	/// and SilentShooter, but not Ninja, which needs 3.
	/// </summary>
	public static bool CopHasSkill(this TacticsSkills skill, Employee cop)
	{
		UnitStats stats = cop.Stats;
		switch (skill)
		{
		case TacticsSkills.ForceOpen:
			return stats.Strength >= 1;
		case TacticsSkills.LockPick:
			return stats.Intelligence >= 1;
		case TacticsSkills.Triangulation:
			return stats.Intelligence >= 3;
		case TacticsSkills.MoveHidden:
			return stats.Stealth >= 1;
		case TacticsSkills.MultipleGunshots:
			return stats.Speed >= 1;
		case TacticsSkills.Patience:
			return stats.Speed >= 2;
		case TacticsSkills.HeavyHitter:
			return stats.Strength >= 1;
		case TacticsSkills.CrossFences:
			return stats.Strength >= 2;
		case TacticsSkills.CarryFar:
			return stats.Strength >= 3;
		case TacticsSkills.SeeAndDisarmTraps:
			return stats.Intelligence >= 2;
		case TacticsSkills.SeeFar:
			return stats.Intelligence >= 1;
		case TacticsSkills.SilentShooter:
			return stats.Stealth >= 2;
		case TacticsSkills.AllCoversFull:
			return stats.Stealth >= 1;
		case TacticsSkills.Ninja:
			return stats.Stealth >= 3;
		case TacticsSkills.Overwatch:
			return stats.Shooting >= 1;
		case TacticsSkills.AimedShot:
			return stats.Shooting >= 3;
		case TacticsSkills.Evasion:
			return stats.Speed >= 1;
		case TacticsSkills.MoveFar:
			return stats.Speed >= 3;
		case TacticsSkills.BetterShot:
			return stats.Shooting >= 1;
		case TacticsSkills.AdrenalineRush:
			return stats.Shooting >= 2;
		case TacticsSkills.OrderToSurrender:
			return stats.Negotiation >= 1;
		case TacticsSkills.Interrogate:
			return stats.Negotiation >= 1;
		case TacticsSkills.PostponeTheEnd:
			return stats.Negotiation >= 3;
		case TacticsSkills.MisterFreeze:
			return stats.Negotiation >= 2;
		default:
			throw new Exception("Invalid skill: " + skill);
		}
	}
}
