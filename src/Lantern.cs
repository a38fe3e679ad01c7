/*
 * Swings a lantern like a pendulum in noise-driven wind. Each Update sums Perlin noise octaves
 * into a 2D wind force and integrates a damped spring that pulls toward the centre. It then clamps
 * the offset and turns it into a local rotation that tilts the lantern's forward axis away from
 * straight down.
 */
using UnityEngine;

public class Lantern : MonoBehaviour
{
	[SerializeField]
	private Light Light;

	[SerializeField]
	private ParticleSystem Glow;

	[SerializeField]
	private float WindForce = 1f;

	[SerializeField]
	private float GravityForce = 1f;

	[SerializeField]
	private float WindFrequency = 1f;

	[SerializeField]
	private int Octaves = 2;

	[SerializeField]
	private float MaxDistance = 0.1f;

	[SerializeField]
	private float Damping = 0.9f;

	private Vector2 currentPos;

	private float noisePos;

	private Vector2 angularVelocity = Vector2.zero;

	private void Start()
	{
		// A random start offset and noise phase keep several lanterns from swinging in step.
		currentPos = Random.insideUnitCircle;
		noisePos = Random.value;
	}

	private void Update()
	{
		noisePos += Time.deltaTime * WindFrequency;
		Vector2 wind = Vector2.zero;
		for (int i = 0; i < Octaves; i++)
		{
			float frequency = i + 1;
			// Octave i samples at frequency i+1 and is divided by it, and 1 - 2·noise maps [0,1]
			// to [-1,1]. With Octaves = 2 each axis ranges roughly ±1.5 before WindForce is
			// applied.
			wind.x += (1f - 2f * Mathf.PerlinNoise(noisePos * frequency, 0f)) / frequency;
			wind.y += (1f - 2f * Mathf.PerlinNoise(0f, (noisePos + 0.5f) * frequency)) / frequency;
		}
		wind *= WindForce;
		Vector2 angularAcceleration = wind - currentPos * GravityForce;
		angularVelocity += angularAcceleration * Time.deltaTime;
		// At 60 fps with Damping 0.9, velocity keeps (1 - 1/60)·0.9 ≈ 0.885 of itself each frame.
		angularVelocity *= (1f - Time.deltaTime) * Damping;
		currentPos += angularVelocity * Time.deltaTime;
		currentPos.x = Mathf.Clamp(currentPos.x, 0f - MaxDistance, MaxDistance);
		currentPos.y = Mathf.Clamp(currentPos.y, 0f - MaxDistance, MaxDistance);
		// The forward vector (x, -10, y) points nearly straight down, so MaxDistance 0.1 tilts by
		// at most about 0.6 degrees per axis.
		base.transform.localRotation = Quaternion.LookRotation(new Vector3(currentPos.x, -10f, currentPos.y), Vector3.right);
	}
}
