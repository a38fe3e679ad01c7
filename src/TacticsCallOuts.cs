/*
 * Plays a cop's voice call-out for a tactics event, followed by a police radio sound. Each method
 * builds a clip name from the event, the gender enum name and a random variant number, for example
 * "Confirmation Female 4". It plays that clip through SoundEffectManager and hands the returned
 * source to PlayRadioEffect. Some events play only on a random roll, which the forced flag skips.
 */
using UnityEngine;

public class TacticsCallOuts
{
	/// <summary>
	/// Plays about 80% of the time: Random.value falls in [0, 1], and values over 0.8 return early
	/// unless forced.
	/// </summary>
	public static void EnemySpotted(Cop cop, bool forced = false)
	{
		if (cop == null)
		{
			return;
		}
		if (Random.value > 0.8f && !forced)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		// Male voices have 3 variants and female voices 5; Random.Range with an int maximum
		// excludes it, hence variantCount + 1.
		int variantCount = (gender != GenderTypes.Female) ? 3 : 5;
		AudioSource audioSource = SoundEffectManager.PlaySound("EnemySpotted " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	public static void Confirmation(Cop cop, bool forced = false)
	{
		if (cop == null)
		{
			return;
		}
		// Plays only about 20% of the time unless forced.
		if (Random.value > 0.2f && !forced)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 3 : 5;
		AudioSource audioSource = SoundEffectManager.PlaySound("Confirmation " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Plays in about 20% of calls, with variants 1 to 3 for either gender.
	/// </summary>
	public static void Refuse(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		if (Random.value > 0.2f)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 3 : 3;
		AudioSource audioSource = SoundEffectManager.PlaySound("Refuse " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays, with variants 1 to 5 for either gender.
	/// </summary>
	public static void Postpone(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 5 : 5;
		AudioSource audioSource = SoundEffectManager.PlaySound("Postpone " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Plays about 80% of the time, with variants 1 to 5.
	/// </summary>
	public static void HeavyLosses(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		if (Random.value > 0.8f)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 5 : 5;
		AudioSource audioSource = SoundEffectManager.PlaySound("HeavyLosses " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Plays about 80% of the time; the non-female voice has only variant 1, and the female voice
	/// has 1 to 4.
	/// </summary>
	public static void CopEvacuated(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		if (Random.value > 0.8f)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 1 : 4;
		AudioSource audioSource = SoundEffectManager.PlaySound("CopEvacuated " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Plays about 80% of the time; the non-female voice has variant 1 only, and the female voice
	/// has 1 to 5.
	/// </summary>
	public static void TrapBombSpotted(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		if (Random.value > 0.8f)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 1 : 5;
		AudioSource audioSource = SoundEffectManager.PlaySound("TrapBombSpotted " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays; the non-female voice has variant 1 only, and the female voice has 1 to 4.
	/// </summary>
	public static void AlarmState(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 1 : 4;
		AudioSource audioSource = SoundEffectManager.PlaySound("AlarmState " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays, with the same variant counts as AlarmState.
	/// </summary>
	public static void Triangulation(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 1 : 4;
		AudioSource audioSource = SoundEffectManager.PlaySound("Triangulation " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays; the non-female voice has variants 1 to 4, and the female voice has 1 to 5.
	/// </summary>
	public static void Freeze(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 4 : 5;
		AudioSource audioSource = SoundEffectManager.PlaySound("Freeze " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays, with variants 1 to 4.
	/// </summary>
	public static void OrderToSurrender(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 4 : 4;
		AudioSource audioSource = SoundEffectManager.PlaySound("OrderToSurrender " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays, with variants 1 to 5.
	/// </summary>
	public static void Interrogate(Cop cop)
	{
		if (cop == null)
		{
			return;
		}
		GenderTypes gender = cop.EmployeeData.Gender;
		int variantCount = (gender != GenderTypes.Female) ? 5 : 5;
		AudioSource audioSource = SoundEffectManager.PlaySound("Interrogate " + gender + " " + Random.Range(1, variantCount + 1), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Sniper call-outs take no cop, so they have no null check and no gender in the name;
	/// Random.Range(1, 5) picks variants 1 to 4.
	/// </summary>
	public static void SniperShot()
	{
		AudioSource audioSource = SoundEffectManager.PlaySound("SniperShot " + Random.Range(1, 5), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays, with variants 1 to 5.
	/// </summary>
	public static void SniperMiss()
	{
		AudioSource audioSource = SoundEffectManager.PlaySound("SniperMiss " + Random.Range(1, 6), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Always plays, with variants 1 to 3.
	/// </summary>
	public static void SniperPinPoint()
	{
		AudioSource audioSource = SoundEffectManager.PlaySound("SniperPinPoint " + Random.Range(1, 4), false, true);
		TacticsCallOuts.PlayRadioEffect(audioSource);
	}

	/// <summary>
	/// Expects PlaySound to return a source with a clip, since both are dereferenced; clips under
	/// 1.5 seconds get the short radio sound and longer ones get the long one.
	/// </summary>
	private static void PlayRadioEffect(AudioSource source)
	{
		if (source.clip.length < 1.5f)
		{
			SoundEffectManager.PlaySound("PoliceRadioEffect Short", false, true);
		}
		else
		{
			SoundEffectManager.PlaySound("PoliceRadioEffect Long", false, true);
		}
	}
}
