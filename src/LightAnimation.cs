/*
 * Moves a light around its starting local position with Perlin noise and flickers its color, its
 * range and an optional glow particle tint from one shared noise factor. Awake stores the starting
 * values, and each Update scales those stored values, so changes never build up from frame to
 * frame. RandomizeColor computes blinkingFactor, and RandomizeRange and UpdateMaterial reuse it in
 * the same frame.
 */
using UnityEngine;

// Generates random movements and light intensities.
public class LightAnimation : MonoBehaviour
{
	[SerializeField]
	float MovementRandomization = 0.1f;
	[SerializeField]
	float MovementFrequency = 1.0f;
    [SerializeField]
	float BlinkingRandomization = 1.0f;
    [SerializeField]
	float BlinkingFrequency = 5.0f;
	[SerializeField]
	float BlinkingMultiplier = 1.0f;
	[SerializeField]
	float BlinkingThreshold = 0.5f;
	[SerializeField]
	float RangeRandomization = 1.0f;

    /// <summary>
    /// Must be assigned before Awake, which reads its range and color; Reset fills it from this
    /// GameObject.
    /// </summary>
    [SerializeField]
    Light Light = null; // Actually UnityEngine.Light.
	[SerializeField]
	ParticleSystemRenderer Glow;

	Vector3 defaultPosition;
	float defaultRange;
	Color defaultColor;
	float posT;
	float blinkingT;
	float blinkingFactor;
	static int TintShaderId = -1;
	/// <summary>
	/// -1 means the glow alpha has not been read yet; once captured, it is kept in every tint
	/// written.
	/// </summary>
	float defaultAlpha = -1;
	Material glowMaterial;

    void Reset()
    {
		Light = GetComponent<Light>();
    }

	void Awake()
	{
		defaultPosition = transform.localPosition;
		defaultRange = Light.range;
		defaultColor = Light.color;
	}

	// Update is called once per frame
	void Update()
    {
		if (MovementRandomization > 0.0f)
        {
			RandomizePosition();
		}

		if (BlinkingRandomization > 0.0f)
        {
            RandomizeColor();
        }

        if (RangeRandomization > 0.0f)
        {
			RandomizeRange();
        }

		if (Glow != null)
        {
			UpdateMaterial();
        }
    }

	void RandomizePosition()
    {
		posT += MovementFrequency * Time.deltaTime;

		var pos = Vector3.zero;
		// Each axis samples the noise along a different line so they don't move in step; mapping
		// about 0..1 to -1..1 and scaling by MovementRandomization 0.1 gives offsets of up to
		// about 0.1 units.
		pos.x = (Mathf.PerlinNoise(posT, 0.5f) - 0.5f) * 2.0f;
		pos.y = (Mathf.PerlinNoise(0.5f, posT) - 0.5f) * 2.0f;
		pos.z = (Mathf.PerlinNoise(posT, posT) - 0.5f) * 2.0f;

		transform.localPosition = defaultPosition + pos * MovementRandomization;
    }

	void RandomizeColor()
    {
		blinkingT += BlinkingFrequency * Time.deltaTime;

		var r = Mathf.PerlinNoise(blinkingT, 0.0f);
		var g = Mathf.PerlinNoise(0.5f + blinkingT * 2.0f, 0.0f);
		var b = Mathf.PerlinNoise(0.25f + blinkingT * 4.0f, 0.0f);
		// Three samples divided by 1.5 give about 0..2; with multiplier 1 and threshold 0.5,
		// samples of 0.2 give 0.4 + 0.5 = 0.9, and samples of 0.5 give 1.5, which is clamped to 1.
		var avg = (r + g + b) / 1.5f;

		blinkingFactor = Mathf.Clamp01(avg * BlinkingMultiplier + BlinkingThreshold);

		// Lerp clamps its weight, so BlinkingRandomization 0 keeps the default color and 1 or more
		// applies the full factor.
		Light.color = defaultColor * Mathf.Lerp(1.0f, blinkingFactor, BlinkingRandomization);
    }

	void RandomizeRange()
    {
        // Reuses blinkingFactor from RandomizeColor, which is refreshed only while
        // BlinkingRandomization is above zero.
        Light.range = defaultRange * Mathf.Lerp(1.0f, blinkingFactor, RangeRandomization);
    }

	void UpdateMaterial()
    {
        if (glowMaterial == null)
        {
			// The copy is assigned back to the renderer so tint changes stay on this renderer.
			glowMaterial = new Material(Glow.material);
			Glow.material = glowMaterial;
        }

        if (TintShaderId == -1)
        {
			TintShaderId = Shader.PropertyToID("_TintColor");
        }

        if (defaultAlpha == -1)
        {
            defaultAlpha = glowMaterial.GetColor(TintShaderId).a;
        }

		glowMaterial.SetColor(TintShaderId, new Color(blinkingFactor, blinkingFactor, blinkingFactor, defaultAlpha));
	}
}
