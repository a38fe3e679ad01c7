/*
 * Spawns rain drops from a line through this object, falling along its local down. Update eases a
 * rate multiplier between 0 and 1 over BlendTime as IsRaining toggles. Emitt spawns at most one
 * drop per frame from the inactive template once the interval for the current rate has passed.
 * Each drop gets a random start point, speed, size and lifetime and then moves and destroys
 * itself. The list only tracks drops and is pruned of destroyed ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class RainDropManager : MonoBehaviour
{
	[SerializeField]
	private RainDrop DropTemplate;

	[SerializeField]
	private float Length = 1f;

	[SerializeField]
	private float EmissionRate = 10f;

	[SerializeField]
	private float BlendTime = 3f;

	[SerializeField]
	private float SpeedMin = 2f;

	[SerializeField]
	private float SpeedMax = 5f;

	[SerializeField]
	private float SizeMin = 0.25f;

	[SerializeField]
	private float SizeMax = 1f;

	[SerializeField]
	private float LifeMin = 5f;

	[SerializeField]
	private float LifeMax = 10f;

	private List<RainDrop> drops = new List<RainDrop>();

	private Vector3 tangent;

	private Vector3 direction;

	private float rateMultiplier;

	private float timeSinceLastEmitt;

	private float timeSinceLastCleanup;

	public bool IsRaining { get; set; }

	private void OnDrawGizmosSelected()
	{
		Vector3 tangentDirection = GetTangent();
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(base.transform.position - tangentDirection * Length * 0.5f, base.transform.position + tangentDirection * Length * 0.5f);
		Vector3 fallDirection = GetDirection();
		Gizmos.color = Color.red;
		Gizmos.DrawLine(base.transform.position, base.transform.position + fallDirection * 10f);
	}

	private void Start()
	{
		DropTemplate.gameObject.SetActive(false);
		// The tangent holds half of Length, so a factor in [−1, 1] spans the whole line. Both
		// vectors are read once here, so rotating the object later doesn't change emission.
		tangent = GetTangent() * Length * 0.5f;
		direction = GetDirection();
	}

	private void Update()
	{
		if (IsRaining)
		{
			// Example: with BlendTime 3 and EmissionRate 10, 1.5 s after rain starts the
			// multiplier is 0.5 and the rate is 5 drops per second.
			rateMultiplier += Time.deltaTime / BlendTime;
		}
		else
		{
			rateMultiplier -= Time.deltaTime / BlendTime;
		}
		rateMultiplier = Mathf.Clamp01(rateMultiplier);
		Emitt(rateMultiplier * EmissionRate);
	}

	private void Emitt(float rate)
	{
		timeSinceLastEmitt += Time.deltaTime;
		// At rate zero the interval 1/rate is infinite, so nothing is emitted. High rates are
		// capped at one drop per frame.
		if (!(timeSinceLastEmitt < 1f / rate))
		{
			timeSinceLastEmitt = 0f;
			CreateDrop();
			Cleanup();
		}
	}

	private void Cleanup()
	{
		// The timer advances only on frames that emit, and is never reset. Once it passes one
		// second, every later emission prunes the list.
		timeSinceLastCleanup += Time.deltaTime;
		if (!(timeSinceLastCleanup < 1f))
		{
			// Unity's overloaded equality treats destroyed objects as null.
			drops.RemoveAll((RainDrop drop) => drop == null || drop.gameObject == null);
		}
	}

	private void CreateDrop()
	{
		Vector3 position = GetRandomPosition();
		// This local shadows the unit direction field and scales it to the drop's speed.
		Vector3 direction = this.direction * Random.Range(SpeedMin, SpeedMax);
		float size = Random.Range(SizeMin, SizeMax);
		float life = Random.Range(LifeMin, LifeMax);
		RainDrop drop = Object.Instantiate(DropTemplate.gameObject).GetComponent<RainDrop>();
		drop.gameObject.SetActive(true);
		drop.transform.SetParent(base.transform);
		drop.transform.localScale = new Vector3(1f, 1f, 1f);
		drop.Initialize(position, size, direction, life);
		drops.Add(drop);
	}

	private Vector3 GetDirection()
	{
		return base.transform.TransformDirection(Vector3.down);
	}

	private Vector3 GetTangent()
	{
		return base.transform.TransformDirection(Vector3.right);
	}

	private Vector3 GetRandomPosition()
	{
		float acrossFactor = Random.Range(-1f, 1f);
		Vector3 acrossOffset = tangent * acrossFactor;
		// Start points also vary along the fall direction by up to Length, so drops begin within a
		// Length-by-Length area.
		float fallDistance = Random.Range(0f, 1f) * Length;
		Vector3 fallOffset = direction * fallDistance;
		return base.transform.position + acrossOffset + fallOffset;
	}
}
