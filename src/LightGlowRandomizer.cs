/*
 * Drives a glow renderer's tint from Perlin noise. Once an up period has run out and the noise
 * brings the glow to zero, it fires sparks and a sound and keeps the light dark for a random down
 * period. During down time nothing is updated; when it ends, a new up time is drawn. The tint goes
 * through a MaterialPropertyBlock, so the shared material is left unchanged.
 */
using System;
using UnityEngine;

// Generates random glow intensities and occasional sparks.
public class LightGlowRandomizer : MonoBehaviour
{
	[SerializeField]
	float BlinkingFrequency = 0.5f;
	[SerializeField]
	float BlinkingMultiplier = 2.0f;
	[SerializeField]
	float BlinkingThreshold = -1.5f;

	[SerializeField]
	float MinUpTimeAfterSparks = 10.0f;
	[SerializeField]
	float MaxUpTimeAfterSparks = 15.0f;
	[SerializeField]
	float MinDownTimeAfterSparks = 3.0f;
	[SerializeField]
	float MaxDownTimeAfterSparks = 5.0f;

	[SerializeField]
	ParticleSystemRenderer Glow = null;
	[SerializeField]
	GameObject Sparks = null;
	[SerializeField]
	string MaterialColorId = "_TintColor";

	float downTime;
	float upTime;
	float blinkingT;
	float blinkingFactor;
	/// <summary>
	/// Static, so it is resolved once and shared by every instance.
	/// </summary>
	static int ColorShaderId = -1;
    float defaultAlpha = -1;
	MaterialPropertyBlock propertyBlock;

	void Reset()
	{
		Glow = GetComponent<ParticleSystemRenderer>();
		Sparks = transform.GetChild(0).gameObject;
	}
	
	void Start()
    {
		// Starts the noise at a random point in 0..BlinkingFrequency so separate lights don't
		// flicker in step.
		blinkingT = UnityEngine.Random.value * BlinkingFrequency;
		upTime = UnityEngine.Random.Range(MinUpTimeAfterSparks, MaxUpTimeAfterSparks);
	}

	void Update()
	{
		// Dark phase: the glow keeps its last tint, which is zero because sparks only fire at a
		// factor of zero.
		if (downTime > 0.0f)
		{
			downTime -= Time.deltaTime;
			if (downTime <= 0.0f)
			{
				upTime = UnityEngine.Random.Range(MinUpTimeAfterSparks, MaxUpTimeAfterSparks);
			}
			return;
		}

		upTime -= Time.deltaTime;
		RandomizeColor();
		UpdateMaterial();

		// Both conditions are needed: the up time must have expired and the noise must have dimmed
		// the glow fully.
		if (blinkingFactor <= 0.0f &&
			upTime <= 0.0f)
		{
			Sparks.gameObject.SetActive(true);
			SoundEffectManager.PlaySound3D("LightBulbBurst", transform.position, 10.0f);
			downTime = UnityEngine.Random.Range(MinDownTimeAfterSparks, MaxDownTimeAfterSparks);
			upTime = 0.0f;
		}
	}

	void RandomizeColor()
    {
		blinkingT += BlinkingFrequency * Time.deltaTime;

		var r = Mathf.PerlinNoise(blinkingT, 0.0f);
		var g = Mathf.PerlinNoise(0.5f + blinkingT * 2.0f, 0.0f);
		var b = Mathf.PerlinNoise(0.25f + blinkingT * 4.0f, 0.0f);
		// With multiplier 2 and threshold -1.5, samples of 0.5 give 2 - 1.5 = 0.5; the factor
		// reaches zero once the mean sample is 0.375 or less.
		var avg = (r + g + b) / 1.5f;

		blinkingFactor = Mathf.Clamp01(avg * BlinkingMultiplier + BlinkingThreshold);
	}

	void UpdateMaterial()
    {
		if (propertyBlock == null)
        {
			propertyBlock = new MaterialPropertyBlock();
        }

        if (ColorShaderId == -1)
        {
            ColorShaderId = Shader.PropertyToID(MaterialColorId);
        }

		if (defaultAlpha == -1)
		{
			// Alpha is read once from the shared material and kept in every tint.
			defaultAlpha = Glow.sharedMaterial.GetColor(ColorShaderId).a;
		}

		var color = blinkingFactor;

		propertyBlock.SetColor(ColorShaderId, new Color(color, color, color, defaultAlpha));
		Glow.SetPropertyBlock(propertyBlock);
	}
}
