/*
 * Each LateUpdate, while enabled, adds a yaw twist of RotationAngle degrees to the animated spine.
 * The twist blends in while the animator's base layer is in a state tagged moving, and blends out
 * otherwise. Setting IsHoldingBox switches the component on or off, and Awake starts it disabled.
 */
using UnityEngine;

public class BoxCarrySpineFix : MonoBehaviour
{
    [SerializeField]
    Animator Animator;

    [SerializeField]
    Transform Spine;

    bool isCarrying;
    float blendFactor;
    Quaternion targetRotation;
    Quaternion previousRotation;

    [SerializeField]
    float RotationAngle = 30;
    const float BlendSpeed = 5;
    static int movingTagHash = Animator.StringToHash("moving");

    public bool IsHoldingBox
    {
        get { return isCarrying; }
        set
        {
            isCarrying = value;
            // Turning off stops LateUpdate at once, so the twist is not blended out and
            // blendFactor keeps its last value for the next time it is turned on.
            enabled = value;

            // Seeds previousRotation with the current pose so the first smoothing step starts from
            // it.
            if (IsHoldingBox)
                previousRotation = Spine.rotation;
        }
    }

    void Reset()
    {
        Animator = GetComponent<Animator>();
        Spine = transform.Find("Hips/Spine");

        var characterAnimation = GetComponent<CharacterAnimation>();
        characterAnimation.BoxCarrySpine = this;
    }

    void Awake()
    {
        enabled = false;
    }

    void LateUpdate()
    {
        // Blend to the new rotation

        var moving = Animator.GetCurrentAnimatorStateInfo(0).tagHash == movingTagHash;
        if (moving)
        {
            targetRotation = Quaternion.AngleAxis(RotationAngle, Vector3.up)*Spine.rotation;
            // Smooths toward the twisted pose by ten times deltaTime per frame; at 60 fps that
            // closes about 0.17 of the gap.
            targetRotation = Quaternion.Lerp(previousRotation, targetRotation, Time.deltaTime*10);
            // With BlendSpeed 5, a full blend in or out takes 0.2 seconds.
            blendFactor = Mathf.Clamp01(blendFactor + Time.deltaTime*BlendSpeed);
        }
        else
            blendFactor = Mathf.Clamp01(blendFactor - Time.deltaTime*BlendSpeed);

        if (blendFactor > 0)
        {
            var finalRotation = Quaternion.Lerp(Spine.rotation, targetRotation, blendFactor);
            Spine.rotation = finalRotation;
            previousRotation = finalRotation;
        }
        else
            previousRotation = Spine.rotation;
    }
}
