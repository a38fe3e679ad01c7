/*
 * Wobbles the object around the local position it had at Awake, adding two-dimensional Perlin
 * noise scaled by RandomnessAmount every frame after the regular updates have run.
 */
using UnityEngine;

public class CursorEnergyPoint : MonoBehaviour
{
    [SerializeField] private float RandomnessAmount = 1.0f;
    [SerializeField] private float RandomnessFrequency = 1.0f;

    private Vector3 initialPosition;
    private float time;

    private void Awake()
    {
        this.initialPosition = this.transform.localPosition;
        // A random starting time makes separate instances sample different stretches of the noise.
        this.time = Random.value;
    }

    private void LateUpdate()
    {
        time += Time.deltaTime * RandomnessFrequency;
        // PerlinNoise gives roughly 0 to 1, so each axis is remapped to about -1 to 1, e.g. 0.75
        // becomes 0.5.
        var randomness = new Vector3()
        {
            x = (Mathf.PerlinNoise(this.time, 0) - 0.5f) * 2f,
            y = (Mathf.PerlinNoise(0, this.time) - 0.5f) * 2f,
            z = 0f
        };

        this.transform.localPosition = this.initialPosition + randomness * RandomnessAmount;
    }
}
