using UnityEngine;

/// <summary>
/// Idea borrowed from 'Metal Gear Solid 4 - Guns of the Patriots'.
/// This component turns the character's torso upwards to aim the pistol directly at the target,
/// instead of only going straight directly forwards
/// </summary>
public class CharacterVerticalAim : MonoBehaviour
{
    [SerializeField]
    private Transform Spine;

    [SerializeField]
    [Tooltip("The transform that is used to check the aim direction of the character, it should be something like the gun or head.")]
    private Transform Aim;

    private Transform target;
    private float blendFactor;

    // these are just cached to avoid one calculation per frame
    private Quaternion targetRotation;
    private Quaternion previousRotation;

    /// <summary>
    /// Starts aiming to the given target.
    /// </summary>
    /// <param name="target">The target.</param>
    public void StartAiming(Transform target)
    {
        this.target = target;

        enabled = true;
        // previousRotation starts from the current spine pose, so the first frame of the lerp
        // begins without a jump.
        previousRotation = Spine.rotation;
    }

    /// <summary>
    /// Stops aiming and the character's torso goes back to its normal position.
    /// </summary>
    public void StopAiming()
    {
        target = null;
    }

    private void Awake()
    {
        // The component stays off until StartAiming, so idle characters pay no per-frame cost.
        enabled = false;
    }

    // the rotation must be performed in LateUpdate so the animation doesn't overwrite it

    private void LateUpdate()
    {
        if (target != null)
        {
            Vector3 aimTargetDir = (target.position - Aim.position).normalized;

            // This is the signed elevation of the target relative to forward, around the right
            // axis, in degrees.
            float angle = Mathf.Asin(Vector3.Dot(Vector3.Cross(aimTargetDir, transform.forward), transform.right)) *
                          Mathf.Rad2Deg;

            // Negative angles are clamped to 0, so the torso only tilts upward and never bends
            // down toward lower targets.
            if (angle < 0f)
            {
                angle = 0f;
            }

            targetRotation = Quaternion.AngleAxis(angle, -transform.right) * Spine.rotation;
            // Smoothing from the previous frame's result, with a factor of about 10*deltaTime,
            // removes jitter when the target or pose moves.
            targetRotation = Quaternion.Lerp(previousRotation, targetRotation, Time.deltaTime * 10f);

            // The blend weight rises and falls at 1 per second. After StopAiming it takes up to 1
            // s to release before the component disables itself.
            blendFactor = Mathf.Clamp01(blendFactor + Time.deltaTime);
        }
        else
        {
            blendFactor = Mathf.Clamp01(blendFactor - Time.deltaTime);
        }

        if (blendFactor > 0f)
        {
            Quaternion rotation = Quaternion.Lerp(Spine.rotation, targetRotation, blendFactor);
            Spine.rotation = rotation;
            previousRotation = rotation;
        }
        else if (target == null)
        {
            previousRotation = Spine.rotation;
            enabled = false;
        }
    }
}
