/*
 * Fades snow in and out over BlendTime seconds. One amount between 0 and 1 scales the snow sound's
 * volume and the particle emission rate, and tints the sky sprite toward gray.
 */
using UnityEngine;

public class SnowManager : MonoBehaviour
{
    [SerializeField] private AudioSource SnowAudioSource;

    [SerializeField] private ParticleSystem Particle;

    [SerializeField] private SpriteRenderer SkyColorImage;

    [SerializeField, InspectorButton("Toggle Snow", "ToggleSnow")] float BlendTime = 1;

    private float initialVolume;
    private float initialEmission;

    private bool wasSnowing;
    private float snowAmount = 0;

    public bool IsSnowing { get; set; }

    void Awake()
    {
        // The authored volume and emission rate are kept as the full-snow values, and everything
        // starts silent and empty.
        initialVolume = SnowAudioSource.volume;
        SnowAudioSource.volume = 0;
        initialEmission = Particle.emission.rateOverTime.constantMax;
        SetEmissionRate(0);
    }

    /// <summary>
    /// Flips IsSnowing; the inspector button on BlendTime refers to it by name.
    /// </summary>
    void ToggleSnow()
    {
        IsSnowing = !IsSnowing;
    }


    void Update()
    {
        if (IsSnowing)
        {
            // With BlendTime 2, the amount rises by 0.5 per second and reaches full snow after two
            // seconds.
            snowAmount += Time.deltaTime / BlendTime;
        }
        else
        {
            snowAmount -= Time.deltaTime / BlendTime;
        }
        snowAmount = Mathf.Clamp01(snowAmount);

        SnowAudioSource.volume = snowAmount * initialVolume;
        SetEmissionRate(snowAmount * initialEmission);

        if (SkyColorImage != null)
        {
            // The sky is tinted only if snow showed on the previous frame. It is untouched while
            // clear, and the frame that reaches zero writes white back once.
            if (wasSnowing)
            {
                SkyColorImage.color = Color.Lerp(Color.white, new Color(0.75f, 0.75f, 0.75f), snowAmount);
            }
        }
        wasSnowing = snowAmount > 0;
    }

    private void SetEmissionRate(float emissionRate)
    {
        var emission = Particle.emission;
        // At exactly zero, emission is switched off instead of being set to a zero rate.
        if (emissionRate == 0)
        {
            emission.enabled = false;
        }
        else
        {
            emission.enabled = true;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve()
            {
                constantMax = emissionRate
            };
        }
    }
}
