/*
 * Controls a set of snow particle systems. Rate scales each system's emission against the base
 * value recorded in Awake and also speeds up simulation, while Speed and SpeedMultiplier multiply
 * simulation speed. LateUpdate scales the root with the camera's orthographic size relative to its
 * Awake value. Awake must record the base rates before SetRate runs, because SetRate indexes them
 * by particle position.
 */
using System.Collections.Generic;

using UnityEngine;

public class TacticsSnow : MonoBehaviour
{
	[SerializeField]
	private Transform Root;

	[SerializeField]
	private Camera Camera;

	[SerializeField]
	private ParticleSystem[] Particles;

	private float defaultCameraSize;

	[SerializeField]
	[Range(0f, 1f)]
	private float rate = 1f;

	public float Rate
	{
		get
		{
			return rate;
		}
		set
		{
			// Unlike Speed and SpeedMultiplier, Rate reapplies even when the value is unchanged.
			rate = value;
			SetRate(value);
		}
	}

	private float speedMultiplier = 1f;

	public float SpeedMultiplier
	{
		get
		{
			return speedMultiplier;
		}
		set
		{
			if (speedMultiplier != value)
			{
				speedMultiplier = value;
				SetSpeed(value);
			}
		}
	}

	private float speed = 1f;

	public float Speed
	{
		get
		{
			return speed;
		}
		set
		{
			if (speed != value)
			{
				speed = value;
				SetSpeed(value);
			}
		}
	}

	public void ClearSnow()
	{
		for (int i = 0; i < Particles.Length; i++)
		{
			Particles[i].Clear();
		}
	}

	private void SetRate(float value)
	{
		for (int i = 0; i < Particles.Length; i++)
		{
			ParticleSystem.EmissionModule emission = Particles[i].emission;
			emission.rateOverTimeMultiplier = value * rates[i];
			ParticleSystem.MainModule main = Particles[i].main;
			// Simulation speed is (1 + 0.5·rate)·speed·speedMultiplier; with defaults, rate 1 runs
			// at 1.5× and rate 0 at 1×.
			main.simulationSpeed = (1f + value * 0.5f) * speed * speedMultiplier;
		}
	}

	private void SetSpeed(float value)
	{
		for (int i = 0; i < Particles.Length; i++)
		{
			ParticleSystem.MainModule main = Particles[i].main;
			// The argument is ignored; the stored fields give the same formula as SetRate.
			main.simulationSpeed = (1f + rate * 0.5f) * speed * speedMultiplier;
		}
	}

	[System.NonSerialized]
	private List<float> rates = new List<float>();

	private void Awake()
	{
		defaultCameraSize = Camera.orthographicSize;
		for (int i = 0; i < Particles.Length; i++)
		{
			ParticleSystem.EmissionModule emission = Particles[i].emission;
			rates.Add(emission.rateOverTimeMultiplier);
		}
		SetRate(rate);
	}

	private void LateUpdate()
	{
		float scale = Camera.orthographicSize / defaultCameraSize;
		// A camera size of 10 against a default of 5 doubles the root scale.
		Root.localScale = new Vector3(scale, scale, scale);
	}

	private void OnValidate()
	{
		// Before Awake, or after Particles is resized, the counts differ, so SetRate waits until
		// matching base rates exist.
		if (Particles != null && rates.Count == Particles.Length)
		{
			SetRate(rate);
		}
	}
}
