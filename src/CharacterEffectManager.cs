/*
 * Drives two effects on a character: a pepper spray particle burst and a taser wire that stretches
 * from this object to a target unit, shocks, then fades out. ShootTaserWire resets the wire's
 * scale, timer and per-instance material, and LateUpdate then advances the effect every frame
 * until the wire is hidden. SetTarget has to be called before the effect starts updating; if it
 * was not, the first update logs an error and ends the effect.
 */
using UnityEngine;

/// <summary>
/// Manages some of the character effects, including pepper spray and taser.
/// </summary>
public class CharacterEffectManager : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem PepperSprayEffect;

    [SerializeField]
    private GameObject TaserWire;

    private TacticsObject target;

    #region Taser

    /// <summary>
    /// The wire extends at 10 per second, so taserTimer goes from 0 to 1 in 0.1 seconds. It then
    /// fades at 0.5 per second, so it takes 2 seconds to fall back to 0.
    /// </summary>
    private const float TaserSpeed = 10;
    private const float TaserFadeSpeed = 0.5f;
    private const float TaserWireMaxDeformation = 1.5f;

    private bool doingTaserEffect;
    private float taserTimer;
    private Material taserWireMaterial;
    private bool taserWrieReachedTarget;

    /// <summary>
    /// Cached in a static field so every instance shares the shader property lookup; -1 means it
    /// has not been looked up yet.
    /// </summary>
    private static int WireDeformationId = -1;

    #endregion Taser

    #region Pepper Spray

    /// <summary>
    /// Starts the pepper spray effect.
    /// </summary>
    public void StartPepper()
    {
        SoundEffectManager.PlaySound3D("TacticsPepperSpray", transform.position, TaserSpeed);
        PepperSprayEffect.gameObject.SetActive(true);
        PepperSprayEffect.Play();
    }

    /// <summary>
    /// Stops the pepper spray effect.
    /// </summary>
    public void StopPepper()
    {
        PepperSprayEffect.Stop();
    }

    #endregion Pepper Spray

    #region Taser

    /// <summary>
    /// Sets the Taser target.
    /// </summary>
    /// <param name="target">The target.</param>
    public void SetTarget(TacticsObject target)
    {
        this.target = target;
    }

    /// <summary>
    /// Shoots the taser wire.
    /// </summary>
    public void ShootTaserWire()
    {
        SoundEffectManager.PlaySound3D("TacticsTaser", transform.position, TaserSpeed);

        TaserWire.SetActive(true);
        // A zero z scale makes the wire start with no length until the first update stretches it.
        TaserWire.transform.localScale = new Vector3(1, 1, 0);
        taserTimer = 0;
        doingTaserEffect = true;

        if (taserWireMaterial == null)
        {
            if (WireDeformationId == -1)
            {
                WireDeformationId = Shader.PropertyToID("_Deformation");
            }

            Renderer wireRenderer = TaserWire.GetComponent<Renderer>();

            // Copies the shared material so color and deformation changes affect only this wire.
            // The copy is made once per component and reused on later shots.
            taserWireMaterial = new Material(wireRenderer.sharedMaterial);
            wireRenderer.material = taserWireMaterial;
        }

        taserWireMaterial.color = Color.white;
        taserWireMaterial.SetFloat(WireDeformationId, 0f);

        taserWrieReachedTarget = false;
    }

    #endregion

    #region Updates

    private void LateUpdate()
    {
        UpdateTaserEffect();
    }

    /// <summary>
    /// Updates the taser effect.
    /// </summary>
    private void UpdateTaserEffect()
    {
        if (!doingTaserEffect)
        {
            return;
        }

        if (target == null)
        {
            Debug.LogError("No target is set before starting the taser wire effect.");
            doingTaserEffect = false;
            return;
        }

        if (taserWrieReachedTarget)
        {
            taserTimer = Mathf.Clamp01(taserTimer - Time.deltaTime * TaserFadeSpeed);
        }
        else
        {
            taserTimer = Mathf.Clamp01(taserTimer + Time.deltaTime * TaserSpeed);
        }

        Vector3 origin = TaserWire.transform.position;
        Vector3 dest = (target as TacticsUnit).AimTarget.position;
        // Flattening the destination to the wire's height keeps the wire horizontal.
        dest.y = origin.y;
        Vector3 dir = dest - origin;
        float dist = dir.magnitude;
        dir /= dist;
        // Shortens the wire by 0.1 so it stops just before the aim point.
        dist -= 0.1f;

        TaserWire.transform.rotation = Quaternion.LookRotation(dir);
        float distFactor = taserWrieReachedTarget ? 1f : taserTimer;
        // While the wire is travelling, its length follows the timer. For example, with dist 5 and
        // taserTimer 0.5 the wire is 2.5 long.
        TaserWire.transform.localScale = new Vector3(1, 1, dist * distFactor);

        // An exact comparison works here because Mathf.Clamp01 returns exactly 1 once the timer
        // overshoots.
        if (taserTimer == 1 && !taserWrieReachedTarget)
        {
            // the taser wire reached target
            (target as TacticsUnit).TaserShockEffect.SetActive(true);
            taserWrieReachedTarget = true;
        }

        if (taserWrieReachedTarget)
        {
            // the area of the character that the taser reached shocks, this is the shock effect

            if (taserTimer > 0)
            {
                // shockFactor tells how much the wire will deform
                float shockFactor = taserTimer > TaserFadeSpeed ? 1 : taserTimer * (1.0f / TaserFadeSpeed);
                // While taserTimer is above 0.5 the wire stays opaque and undeformed. Below that,
                // shockFactor is taserTimer * 2. For example, a timer of 0.25 gives alpha 0.5 and
                // a deformation of 0.75.
                taserWireMaterial.color = new Color(1, 1, 1, shockFactor);
                taserWireMaterial.SetFloat(WireDeformationId, TaserWireMaxDeformation * (1.0f - shockFactor));
            }
            else
            {
                doingTaserEffect = false;
                TaserWire.SetActive(false);
            }
        }
    }

    #endregion

}
