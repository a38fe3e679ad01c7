/*
 * A sniper resource whose energy is clamped to 1..3, starts full, and drops by one after each
 * finished call. At energy 1 it reports a full travel timer, so IsOnAMission stays true. It asks
 * to be removed once the leave message and the energy change have both been shown, or as soon as
 * it is arrested.
 */
using System.Xml.Serialization;
using UnityEngine;

[System.Serializable]
public class Sniper : Resource
{
	private int energy;

	public Sniper()
	{
		energy = MaxEnergy;
	}

	public override ResourceTypes Type => ResourceTypes.Sniper;

	[XmlIgnore]
	public int Energy
	{
		get { return energy; }
		set { energy = Mathf.Clamp(value, 1, MaxEnergy); }
	}

	[XmlIgnore]
    public bool EnergyChangeShown { get; set; }

	public bool LeaveMessageShown { get; set; }

	public bool Arrested { get; set; }

	public int MaxEnergy
	{
		get { return 3; }
	}

	public override bool ShouldBeRemoved
	{
		get { return Energy == 1 && LeaveMessageShown && EnergyChangeShown || Arrested; }
	}

	public override float TravelTimer
	{
		get { return Energy == 1 ? 1f : base.TravelTimer; }
	}

	[XmlIgnore]
	public bool FirstDay
	{
		get { return GameManager.State.Day == GameParametersDatabase.Instance.SniperStartDay; }
	}

    [XmlIgnore]
    public bool IsUnlocked
    {
        get { return GameManager.State.Day >= GameParametersDatabase.Instance.SniperStartDay && !Arrested; }
    }

	internal void OnFinsihCall()
	{
		Energy--;
		EnergyChangeShown = false;
		GameManager.State.Stats.NumSniperUsed++;

		if (Energy == 1 && !LeaveMessageShown)
		{
			DayManager.ScheduleAction(GameManager.State.HoursPassed, () =>
				{
					BaseWindowSingleton<SniperMessageWindow>.Instance.Show(this, TextDatabase.Localize("SniperFirstTimeLeavesMessage"));
					LeaveMessageShown = true;
				});
		}
	}

	public float GetEnergyFillAmount(float normalFill)
	{
		// Rescales the fill so 1 stays 1 and 1/6 maps to 0; for example, 0.5 gives 0.4.
		return (normalFill*1.2f) - 0.2f;
	}
}
